/*
 * Wraps property management companies in one list for a request body. The constructor copies the
 * given sequence into a new list and throws on null.
 */
using System.Collections.Generic;
using BatMobile.Site.Clients;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    [System.Serializable]
    public class PropertyManagementCompanyDto
    {
        public List<PropertyManagementCompany> PropertyManagementCompanies { get; set; }

        public PropertyManagementCompanyDto(IEnumerable<PropertyManagementCompany> propertyManagementCompanies)
        {
            PropertyManagementCompanies = new List<PropertyManagementCompany>(propertyManagementCompanies);
        }
    }
}
