/*
 * Adds or removes plan affectations for one client, addressed by email under the gpaservices
 * client affectations path. Both calls send the same body shape and return a StandardResponse of
 * ClientAffectations.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.ClientsAffectations;
using BatMobile.Services;
using BatMobile.Skeleton.Synchronization.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services
{
    public class ClientAffectationsService : ElementsServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine("/gpaservices/", "/client/", "affectations");
        private static readonly string PlanIdsTag = "PlanIds";

        /// <summary>
        /// Wraps the ids as {"PlanIds": [...]}. An empty sequence gives an empty array.
        /// </summary>
        private JObject GetBodyFromPlanIds(IEnumerable<string> planIds) => new JObject
            {
                { PlanIdsTag, JToken.FromObject(planIds) }
            };

        public async Task<StandardResponse<ClientAffectations>> RemoveClientAffectationsAsync(string email, IEnumerable<string> planIds)
            => await RemoveAsync<StandardResponse<ClientAffectations>>(GetBodyFromPlanIds(planIds), UrlBuilder.Combine(RelativeUrl, email));

        public async Task<StandardResponse<ClientAffectations>> AddClientAffectationsAsync(string email, IEnumerable<string> planIds)
            => await AddAsync<StandardResponse<ClientAffectations>>(GetBodyFromPlanIds(planIds), UrlBuilder.Combine(RelativeUrl, email));
    }
}
