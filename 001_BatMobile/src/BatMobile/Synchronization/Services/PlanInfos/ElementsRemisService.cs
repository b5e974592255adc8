/*
 * Configures the generic plan-infos sync for ElementRemis items. It appends "elementsremis" to the
 * base plan URL, names the data key "ElementsRemis" and hands the base class the matching change
 * list from PlanInfosChanges.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class ElementsRemisService : SitePlanInfosServiceBase<ElementRemis>
    {
        static readonly string ELEMENTSREMIS = "elementsremis";

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, ELEMENTSREMIS);
            }
        }

        protected override string DataKey
        {
            get
            {
                return "ElementsRemis";
            }
        }

        public ElementsRemisService(string siteId, string planId) : base(siteId, planId)
        {
        }

        protected override List<KeyValuePair<ElementRemis, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges)
        {
            // The same list instance is returned, not a copy, so edits made through it are seen by
            // the caller's PlanInfosChanges.
            return planInfosChanges.ElementsRemisChanges;
        }
    }
}
