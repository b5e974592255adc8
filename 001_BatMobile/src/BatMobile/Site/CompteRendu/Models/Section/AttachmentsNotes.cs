/*
 * Multi-section stored in its own table. It adds only constructors that pass straight to
 * MinuteMultiSection, a prefix string, and a Clone that keeps the concrete type.
 */
using System.Linq;
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Section;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class AttachmentsNotes : MinuteMultiSection
    {
        /// <summary>
        /// Static and writable, so it is shared by all instances and can be reassigned at run time.
        /// </summary>
        public static string Prefix = "AttachmentsNotes_";

        public AttachmentsNotes()
        {
        }

        public AttachmentsNotes(
            string id,
            string rootId,
            string minuteId) : base(id, rootId, minuteId)
        {
            
        }
        
        public AttachmentsNotes(
            string id,
            AttachmentsNotes attachmentsNotes) : base(id, attachmentsNotes)
        {
            
        }

        /// <summary>
        /// Overrides the base Clone so the copy is an AttachmentsNotes rather than a
        /// MinuteMultiSection. The blob string is reused and each subsection is cloned through its
        /// own virtual Clone.
        /// </summary>
        public override MinuteSection Clone()
        {
            return new AttachmentsNotes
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
