/*
 * Configures the generic plan-infos sync for InfoComplementaire items. The URL segment and the
 * data key are "complements" and "Complements", not the class name, and the pending changes come
 * from InfosComplementairesChanges.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class InfosComplementairesService : SitePlanInfosServiceBase<InfoComplementaire>
    {
        static readonly string COMPLEMENTS = "complements";
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, COMPLEMENTS);
            }
        }

        protected override string DataKey
        {
            get
            {
                return "Complements";
            }
        }

        public InfosComplementairesService(string siteId, string planId) : base(siteId, planId)
        {
        }

        protected override List<KeyValuePair<InfoComplementaire, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges)
        {
            // The list is returned by reference, so changes made through it are visible in the
            // caller's PlanInfosChanges.
            return planInfosChanges.InfosComplementairesChanges;
        }
    }
}
