/*
 * Template section with a single subsection, named by the fixed SubSectionId string. The
 * two-argument constructor passes null as the middle base argument and the template id last. The
 * copy constructor forwards an existing section under a new id.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using Database;
    using Models.Section;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class RolesNotesTemplate : MinuteSectionWithUniqueSubSection
    {
        public override string SubSectionId => "RolesNotesSubSection";

        public RolesNotesTemplate()
        {
        }

        public RolesNotesTemplate(string id, string siteMinuteTemplateId) : base(id, null, siteMinuteTemplateId)
        {
        }

        public RolesNotesTemplate(string id, RolesNotesTemplate section) : base(id, section)
        {
        }
    }
}
