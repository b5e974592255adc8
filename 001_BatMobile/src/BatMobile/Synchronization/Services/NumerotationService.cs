/*
 * Reads and posts a site's numbering counters under the remoteinfos endpoint. The upload sends the
 * reserve counter and the per-plan counters as one JSON object.
 */
using BatMobile.Site.Numerotations;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class NumerotationService : SiteServiceBase
    {
        private static readonly string REMOTE_INFOS = "remoteinfos";
		protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, REMOTE_INFOS);

        public NumerotationService(string siteId) : base(siteId)
        {
        }

        /// <summary>
        /// The body has the shape {"nbNc": n, "plansInfos": {outerKey: {innerKey: count}}}. For
        /// example, reservesCounter 4 with counters {"p1": {"a": 3}} gives
        /// {"nbNc":4,"plansInfos":{"p1":{"a":3}}}. It is sent with PostAsync.
        /// </summary>
        public async Task<Numerotation> PutRemoteInfosAsync(int reservesCounter, Dictionary<string, Dictionary<string, int>> counters)
        {
            var json = new JObject{
                    { "nbNc", reservesCounter }
                };

            var plansInfosJsonValue = new JObject();
            // Dictionary keys are unique, so JObject.Add never meets a duplicate here.
            foreach (var kv in counters)
            {
                var json2 = new JObject();
                foreach (var v in kv.Value)
                {
                    json2.Add(v.Key, v.Value);
                }
                plansInfosJsonValue.Add(kv.Key, json2);
            }
            json.Add("plansInfos", plansInfosJsonValue);

            return await PostAsync<Numerotation>(json);
        }

        public async Task<Numerotation> GetNumerotationAsync()
        {
            return await GetAsync<Numerotation>();
        }
    }
}
