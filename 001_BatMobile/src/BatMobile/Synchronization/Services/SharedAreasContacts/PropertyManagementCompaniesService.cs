/*
 * Commits a site's queued property management company changes. Its path adds
 * propertymanagementcompany to the site contacts path, and companies are wrapped in
 * PropertyManagementCompanyDto. The pending list returned is the changes object's own list, which
 * the commit edits in place.
 */
using System.Collections.Generic;
using System.Net.Http;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    public class PropertyManagementCompaniesService : SharedAreasContactsServiceBase<PropertyManagementCompany>
    {
        /// <summary>
        /// Final path segment, after /chantierservices/, the site id and contacts.
        /// </summary>
        private static readonly string PROPERTY_MANAGEMENT_COMPANY = "propertymanagementcompany";

        protected override string RelativeUrl =>
            UrlBuilder.Combine(base.RelativeUrl, PROPERTY_MANAGEMENT_COMPANY);

        public PropertyManagementCompaniesService(string siteId) : base(siteId)
        {
        }

        public override object GetDtoFromElements(IEnumerable<PropertyManagementCompany> elements) =>
            new PropertyManagementCompanyDto(elements);

        public override List<KeyValuePair<PropertyManagementCompany, HttpMethod>> GetChangesFromSharedAreasContacts(
            SharedAreasContactsChanges changes) => changes.PropertyManagementCompaniesChanges;
    }
}
