using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public class PropertyManagementCompanyViewModel : ProfessionalClientViewModelBase, ICopyable<PropertyManagementCompanyViewModel>
    {
        public PropertyManagementCompany PropertyManagementCompanyModel { get { return Model as PropertyManagementCompany; } }

        public override ContactStatus Status
        {
            get { return ContactStatus.PropertyManagementCompany; }
        }

        /// <summary>
        /// Passes a null plan; Status is fixed to PropertyManagementCompany.
        /// </summary>
        public PropertyManagementCompanyViewModel(PropertyManagementCompany model, IAccessService accessService) : base(model, null, accessService) { }

        public void Copy(PropertyManagementCompanyViewModel client)
        {
            base.Copy(client);
        }
    }
}
