/*
 * Sends pending plan info changes for one site plan to its "infos" route as a single JSON object
 * with one property per changed key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.SDK.Utils;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.PlanInfos
{
	public class SitePlanInfosService : SitePlanInfosServiceBase, ISitePlanInfosService
	{
		protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "infos");
		
		public SitePlanInfosService(string siteId, string planId) : base(siteId, planId)
		{
		}

		public async Task CommitDataArrayAsync(PlanInfosChanges planInfosChanges)
		{
			if (planInfosChanges.InfosChanges.Any())
			{
				var body = new JObject();
				foreach (KeyValuePair<string, object> info in planInfosChanges.InfosChanges)
				{
					// Each value is converted to a JToken asynchronously. JObject.Add throws if
					// the key is already present in the body.
					body.Add(info.Key, await JsonTools.ToJTokenAsync(info.Value));
				}
				await PostAsync<Skeleton.Synchronization.Dto.StandardResponse>(body).NoSync();
                // Changes are cleared only after the post completes; if it throws, they stay
                // queued for a later commit.
                planInfosChanges.InfosChanges.Clear();
            }
		}
	}
}
