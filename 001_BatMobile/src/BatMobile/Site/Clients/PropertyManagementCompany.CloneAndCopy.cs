/*
 * Gives property management companies cloning and copying. Clone builds a new instance with the
 * same Id and fills it through the ProfessionalClient copy, which includes the company name.
 */
using Newtonsoft.Json;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public partial class PropertyManagementCompany : ProfessionalClient, ICloneable<PropertyManagementCompany>, ICopyable<PropertyManagementCompany>
    {
        public PropertyManagementCompany() { }

        public PropertyManagementCompany(string id) : base(id) { }

        /// <summary>
        /// The returned instance is separate but shares the Id, so it can serve as an editable
        /// working copy or as a snapshot.
        /// </summary>
        public PropertyManagementCompany Clone()
        {
            PropertyManagementCompany propertyManagementCompany = new PropertyManagementCompany(Id);
            propertyManagementCompany.Copy(this);
            return propertyManagementCompany;
        }

        public void Copy(PropertyManagementCompany otherClient)
        {
            base.Copy(otherClient);
        }
    }
}
