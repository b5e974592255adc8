/*
 * Template section with a single subsection, identified by the fixed SubSectionId string. The
 * two-argument constructor passes null as the middle base argument and the template id last. The
 * copy constructor hands an existing section and a new id to the base.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using Database;
    using Models.Section;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class AttachmentsNotesTemplate : MinuteSectionWithUniqueSubSection
    {
        public override string SubSectionId => "AttachmentsNotesSubSection";

        public AttachmentsNotesTemplate()
        {

        }

        public AttachmentsNotesTemplate(string id, string siteMinuteTemplateId) : base(id, null, siteMinuteTemplateId)
        {
        }

        public AttachmentsNotesTemplate(string id, AttachmentsNotesTemplate section) : base(id, section)
        {
        }
    }
}
