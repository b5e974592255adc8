/*
 * Commits a site's queued project manager client changes. Its path adds projectmanagerclient to
 * the site contacts path, and clients are wrapped in ProjectManagerClientDto. The pending list is
 * the changes object's own list, which the commit edits in place.
 */
using System.Collections.Generic;
using System.Net.Http;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Skeleton.Synchronization.Dto;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    public class ProjectManagerClientsService : SharedAreasContactsServiceBase<ProjectManagerClient>
    {
        /// <summary>
        /// Final path segment, after /chantierservices/, the site id and contacts.
        /// </summary>
        private static readonly string PROJECT_MANAGER_CLIENT = "projectmanagerclient";

        protected override string RelativeUrl =>
            UrlBuilder.Combine(base.RelativeUrl, PROJECT_MANAGER_CLIENT);

        public ProjectManagerClientsService(string siteId) : base(siteId)
        {
        }

        public override object GetDtoFromElements(IEnumerable<ProjectManagerClient> elements) =>
            new ProjectManagerClientDto(elements);

        public override List<KeyValuePair<ProjectManagerClient, HttpMethod>> GetChangesFromSharedAreasContacts(
            SharedAreasContactsChanges changes) => changes.ProjectManagerClientsChanges;
    }
}
