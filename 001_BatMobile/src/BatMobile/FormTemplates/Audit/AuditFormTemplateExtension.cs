/*
 * Picks a display name for an audit form template: localized wording for the two reserved accessor
 * ids, otherwise the stored Name.
 */
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Wording;

namespace BatMobile.FormTemplates.Audit
{
    public static class AuditFormTemplateExtension
    {
        public static string GetName(this AuditFormTemplate form)
        {
            // string.Equals compares ordinally, so an id must match the reserved id exactly to get
            // the localized label.
            if (string.Equals(form.Id, AuditFormTemplateAccessor.DefaultAuditFormTemplateId))
                return Wording.Audit.initialTemplate;

            if (string.Equals(form.Id, AuditFormTemplateAccessor.EmptyAuditFormTemplateId))
                return Wording.Audit.emptyTemplate;

            return form.Name;
        }
    }
}
