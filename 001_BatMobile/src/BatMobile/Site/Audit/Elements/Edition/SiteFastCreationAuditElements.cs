/*
 * Holds the last form template id used and the last audit elements that had DateButoir, Etape or
 * Localisation set.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
    public class SiteFastCreationAuditElements
    {
        public string LastFormTemplateId { get; set; }

        public AuditElementBase LastElementWithDateButoir { get; set; }

        public AuditElementBase LastElementWithEtape { get; set; }

        public AuditElementBase LastElementWithLocalisation { get; set; }
    }
}
