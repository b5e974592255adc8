/*
 * Roles section of a minute, holding several sub-sections. Each request rebuilds the list from the
 * stored sub-sections, adds those RolesSectionHelper reports as missing and drops those it reports
 * as obsolete. Clone keeps the id and clones each sub-section.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class RolesNotes : MinuteMultiSection
    {
        public static string Prefix = "RolesNotes_";

        public RolesNotes() { }

        public RolesNotes(string id, string rootId, string minuteId) : base(id, rootId, minuteId) { }

        public RolesNotes(string id, RolesNotes rolesNotes) : base(id, rolesNotes) { }

        public async override Task<List<MinuteSubSection>> GetAllSubSectionsAsync()
        {
            var subs = await base.GetAllSubSectionsAsync();

            //Add all required subsections
            subs.AddRange(await RolesSectionHelper.GetMissingSubSectionsAsync(this));

            //Remove all subSection that will not exists anymore (in case of deleted Task or Company)
            var subsToRemove = await RolesSectionHelper.GetObsoleteSubSectionsAsync(this);
            foreach (var toRemove in subsToRemove)
            {
                // Removes only the first entry equal to each obsolete item; items that are not
                // present are ignored.
                subs.Remove(toRemove);
            }
            return subs;
        }

        public override MinuteSection Clone()
        {
            // SubSectionsBlob is shared as the same string while each sub-section is cloned. A
            // null SubSections throws here.
            return new RolesNotes
            {
                Id = Id,
                IdRoot = IdRoot,
                SiteMinuteId = SiteMinuteId,
                IsVisible = IsVisible,
                Name = Name,
                SubSectionsBlob = SubSectionsBlob,
                SubSections = new List<MinuteSubSection>(SubSections.Select(subSec => subSec.Clone()))
            };
        }
    }
}
