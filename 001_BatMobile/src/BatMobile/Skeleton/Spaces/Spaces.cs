/*
 * Provides helpers that test a space's type, decide whether it counts as a default space, and map
 * a type to its default display name. It also defines the view model used for each entry in the
 * space picker, exposing its name, organization and whether it is the current space.
 */
using Newtonsoft.Json.Linq;
using SolbeRia.XForms.SDK.Utils;
using SysEnvironment = System.Environment;
using System;
using Humanizer;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Spaces
{
    public static class SpaceTypeExtensions
    {
        private static readonly string DefaultBelneRelSpaceName = "default";

        public static bool IsOfType(this SpaceDto space, SpaceType spaceType)
        {
            // A null space yields a null type, which never equals an enum value, so the result is
            // false.
            return space?.Type == spaceType;
        }

        public static bool IsDefault(this SpaceDto space)
        {
            // LICENCES spaces are always default. Any other type is default only when its Name
            // exactly matches "default", compared case-sensitively.
            return space.Type switch
            {
                SpaceType.LICENCES => true,
                _ => string.Equals(space.Name, DefaultBelneRelSpaceName)
            };
        }

        public static string GetDefaultTypeName(this SpaceType type)
        {
            // Types other than BELNEREL and LICENCES map to an empty string.
            return type switch
            {
                SpaceType.BELNEREL => Wording.Business.defaultBelnerelSpaceName,
                SpaceType.LICENCES => Wording.Business.defaultLicensesSpaceName,
                _ => string.Empty,
            };
        }

    }

    public class SpaceViewModel : ObservableObject
    {
        public SpaceDto Space { get; set; }
        public bool IsCurrentSpace { get; set; }
        public string Name { get => Space.GetName(); }
        /// <summary>
        /// Falls back to an empty string when the space has no organization.
        /// </summary>
        public string Organization { get => Space.Organization?.Name ?? string.Empty; }

        public SpaceViewModel(SpaceDto space, bool isCurrentSpace)
        {
            Space = space;
            IsCurrentSpace = isCurrentSpace;
        }
    }
}
