/*
 * Gives each report organization its localized label and wraps it in a view model. It also reads a
 * template's stored SelectedOrganization by casting the stored number directly to Organization.
 * The cast checks no range, so an unknown stored value becomes an unnamed enum value whose label
 * is empty.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Audit.Elements.Options
{
    public static class OrganizationExtensions
    {
        public static string ValueToString(this Options.Organization organization)
        {
            switch (organization)
            {
                case Organization.Plan:
                    return Wording.Business.planTitle;
                case Organization.Section:
                    return Wording.Business.section;
                case Organization.Form:
                    return Wording.Business.exportAuditOrganizationForm;
                case Organization.FormGroup:
                    return Wording.Business.exportAuditOrganizationFormGroup;
                case Organization.Localization:
                    return Wording.Business.exportAuditOrganizationLocalization;
                default:
                    return string.Empty;
            }
        }

        public static OrganizationViewModel ToViewModel(this Organization organization) => new OrganizationViewModel(organization);

        public static Organization GetSelectedOrganization(this AuditReportOptionsTemplateModel template) => (Organization)template.SelectedOrganization;
    }
}
