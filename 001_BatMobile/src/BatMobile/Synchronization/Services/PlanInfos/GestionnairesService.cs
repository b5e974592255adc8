/*
 * Configures the generic plan-infos sync for Gestionnaire items. It appends "gestionnaires" to the
 * base plan URL, uses "Gestionnaires" as the data key and exposes GestionnairesChanges as the list
 * of pending changes.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class GestionnairesService : SitePlanInfosServiceBase<Gestionnaire>
    {
        static readonly string GESTIONNAIRES = "gestionnaires";
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, GESTIONNAIRES);
            }
        }

        protected override string DataKey
        {
            get
            {
                return "Gestionnaires";
            }
        }

        public GestionnairesService(string siteId, string planId) : base(siteId, planId)
        {
        }

        protected override List<KeyValuePair<Gestionnaire, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges)
        {
            // Hands back the live list held by planInfosChanges, so anything removed through it is
            // removed there too.
            return planInfosChanges.GestionnairesChanges;
        }
    }
}
