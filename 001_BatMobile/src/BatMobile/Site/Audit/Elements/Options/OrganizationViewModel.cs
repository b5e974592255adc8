/*
 * Wraps an Organization so that its ToString yields the localized label from ValueToString.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Audit.Elements.Options
{
    public class OrganizationViewModel
    {
        public Organization Organization { get; set; }

        public OrganizationViewModel(Organization organization)
        {
            Organization = organization;
        }

        public override string ToString() => Organization.ValueToString();
    }
}
