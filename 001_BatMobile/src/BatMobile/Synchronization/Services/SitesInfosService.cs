/*
 * Lists the infos of sites from /chantierservices/infos, reading the rows as SiteModel elements
 * through the inherited GetAllAsync.
 */
using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;
using BatMobile.CouchDB.Connection;

namespace BatMobile.Synchronization.Services
{
    public class SitesInfosService : ElementsServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine("/chantierservices/", "infos");

        public async Task<Rows<SiteModel>> GetSitesInfosAsync() => await base.GetAllAsync<SiteModel>();
    }
}
