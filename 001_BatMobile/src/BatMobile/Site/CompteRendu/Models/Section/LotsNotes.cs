/*
 * Lots follow-up section of a minute, holding several sub-sections. Its list is rebuilt on each
 * request from the stored sub-sections, plus those LotsSectionHelper reports as missing, minus
 * those it reports as obsolete. Clone copies it with the same id and cloned sub-sections.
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
    public class LotsNotes : MinuteMultiSection
    {
        public static string Prefix = "LotsNotes_";

        public LotsNotes() { }

        public LotsNotes(string id, string rootId, string minuteId) : base(id, rootId, minuteId) { }

        public LotsNotes(string id, LotsNotes lotsNotes) : base(id, lotsNotes) { }

        public async override Task<List<MinuteSubSection>> GetAllSubSectionsAsync()
        {
            var subs = await base.GetAllSubSectionsAsync();

            //Add all required subsections
            subs.AddRange(await LotsSectionHelper.GetMissingSubSectionsAsync(this));

            //Remove all subSection that will not exists anymore (in case of deleted Task or Company)
            var subsToRemove = await LotsSectionHelper.GetObsoleteSubSectionsAsync(this);
            foreach (var toRemove in subsToRemove)
            {
                // List.Remove drops only the first entry equal to each obsolete item and ignores
                // items that are not in the list.
                subs.Remove(toRemove);
            }
            return subs;
        }

        public override MinuteSection Clone()
        {
            // Sub-sections are cloned one by one, while SubSectionsBlob is shared as the same
            // string. SubSections must not be null.
            return new LotsNotes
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
