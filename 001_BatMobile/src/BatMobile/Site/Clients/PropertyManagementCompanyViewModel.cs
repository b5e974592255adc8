/*
 * View model for a property management company. Its status is always that company status, and,
 * like the other professional view models, it has no plan; it copies through the professional base
 * class.
 */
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
        /// A null plan reaches the affectations view model through the base constructors.
        /// </summary>
        public PropertyManagementCompanyViewModel(PropertyManagementCompany model, IAccessService accessService) : base(model, null, accessService) { }

        /// <summary>
        /// Raises the change of every shown value, so a refreshed tab shows the contact again.
        /// </summary>
        public void PopulateContactList() => OnValuesChanged();

        /// <summary>
        /// Resolves to the professional base Copy, so Societe is copied and the two professional
        /// properties are also refreshed.
        /// </summary>
        public void Copy(PropertyManagementCompanyViewModel client)
        {
            base.Copy(client);
        }
    }
}
