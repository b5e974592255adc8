/*
 * Same shape as AttachmentsNotes: a multi-section in its own table, with a prefix string and
 * constructors that forward to MinuteMultiSection.
 */
using System.Linq;
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Section;
using SQLite;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class GeneralNotes : MinuteMultiSection
    {
        /// <summary>
        /// Static and writable, so it is shared by every GeneralNotes and can be reassigned.
        /// </summary>
        public static string Prefix = "GeneralNotes_";

        public GeneralNotes()
        {
        }

        public GeneralNotes(
            string id,
            string rootId,
            string minuteId) : base(id, rootId, minuteId)
        {
            
        }
        
        public GeneralNotes(
            string id,
            GeneralNotes general) : base(id, general)
        {
            
        }

        /// <summary>
        /// Returning a GeneralNotes keeps the concrete type, which the inherited Clone would lose.
        /// Subsections are cloned one by one, so their Tags are new dictionaries, while
        /// SubSectionsBlob stays the same string.
        /// </summary>
        public override MinuteSection Clone()
        {
            return new GeneralNotes
            {
                Id = Id,
                IdRoot = IdRoot,
                SiteMinuteId = SiteMinuteId,
                IsVisible = IsVisible,
                Name = Name,
                SubSectionsBlob = SubSectionsBlob,
                SubSections = SubSections.Select(subSec => subSec.Clone()).ToList()
            };
        }

    }
}
