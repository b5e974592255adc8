/*
 * Binds the generic plan-infos sync to BiensAnnexesChanges. It supplies the "/biens/" segment
 * under the base plan URL, the "Biens" data key and the matching change list of PlanInfosChanges.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class BiensAnnexesService : SitePlanInfosServiceBase<Numero>
    {
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "/biens/");
            }
        }

        protected override string DataKey
        {
            get
            {
                return "Biens";
            }
        }

        public BiensAnnexesService(string siteId, string planId) : base(siteId, planId)
        {
        }

        protected override List<KeyValuePair<Numero, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges)
        {
            // Returns the list itself rather than a copy, so any removal made through it also
            // changes planInfosChanges.
            return planInfosChanges.BiensAnnexesChanges;
        }
    }
}
