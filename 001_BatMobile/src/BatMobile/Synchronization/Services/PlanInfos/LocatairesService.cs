/*
 * Configures the generic plan-infos sync for Client items stored as locataires. It appends
 * "locataires" to the base plan URL, uses the "Locataires" data key and reads pending changes from
 * LocatairesChanges.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class LocatairesService : SitePlanInfosServiceBase<Client>
    {
        static readonly string LOCATAIRES = "locataires";
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, LOCATAIRES);
            }
        }

        protected override string DataKey
        {
            get
            {
                return "Locataires";
            }
        }

        public LocatairesService(string siteId, string planId) : base(siteId, planId)
        {
        }

        protected override List<KeyValuePair<Client, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges)
        {
            // Returns the live list, not a copy, so edits through it show in planInfosChanges.
            return planInfosChanges.LocatairesChanges;
        }
    }
}
