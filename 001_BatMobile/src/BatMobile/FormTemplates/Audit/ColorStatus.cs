/*
 * Serializable color status for audit items: a named color string with an opacity and a disabled
 * flag.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace BatMobile.FormTemplates.Audit
{
    [Serializable]
    public class ColorStatus
    {
        public static string DefaultColor => "#123499";
        public string Id { get; set; }
        public string Name { get; set; }

        [JsonIgnore]
        public string Label => !string.IsNullOrEmpty(Name) ? Name : string.Empty;

        public string Color { get; set; }
        public double Opacity { get; set; }
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Opacity starts at 1, so objects that Json.NET deserializes without an Opacity value stay
        /// fully opaque.
        /// </summary>
        public ColorStatus()
        {
            Opacity = 1;
        }
        /// <summary>
        /// Builds an unnamed, enabled status.
        /// </summary>
        public static ColorStatus GetDefaultColorStatus(string color, double opacity) => new ColorStatus
        {
            Name = string.Empty,
            Color = color,
            Opacity = opacity,
            IsDisabled = false
        };
    }
}
