/*
 * Commits a typed list of plan changes for derived services. CommitDataArrayAsync gets each item
 * and its HttpMethod from the derived class. It then sends all deletions in one DELETE body and
 * all puts in one POST body, each under DataKey.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.SDK.Utils;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.PlanInfos
{
	public abstract class SitePlanInfosServiceBase<T> : SitePlanInfosServiceBase, ISitePlanInfosService
	{
		protected abstract string DataKey { get; }
		
		protected SitePlanInfosServiceBase(string siteId, string planId) : base(siteId, planId)
		{
		}

		protected abstract List<KeyValuePair<T, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges);
		protected async Task PutDataArrayAsync(IEnumerable dataArray)
		{
			var jArray = await JsonTools.ToJArrayAsync(dataArray);
			var body = new JObject()
				{
					{DataKey, jArray}
				};
			await PostAsync<StandardResponse>(body).NoSync();
		}

		protected async Task DeleteDataArrayAsync(IEnumerable dataArray)
		{
			var jArray = await JsonTools.ToJTokenAsync(dataArray);
			var body = new JObject()
				{
					{DataKey, jArray}
				};
			await DeleteAsync<StandardResponse>(null, body).NoSync();
		}
		
		public virtual async Task CommitDataArrayAsync(PlanInfosChanges planInfosChanges)
		{
			var dataArray = GetChangesFromPlanInfos(planInfosChanges);
			// Deletions are sent first; items marked with a method other than Delete or Put stay
			// in the list untouched.
			var toDelete = dataArray.Where(c => c.Value == HttpMethod.Delete).ToList();
			if (toDelete.Any())
			{
				await DeleteDataArrayAsync(toDelete.Select(c => c.Key).ToList());
				// Entries leave the list only after their request succeeds. The list is the one
				// held by PlanInfosChanges (ProprietairesService returns it directly), so a
				// failure leaves the entries for the next commit.
				dataArray.RemoveAll(c => c.Value == HttpMethod.Delete);
			}

			// This query is lazy; Any and Select with ToList read it before RemoveAll changes the
			// list.
			var toPut = dataArray.Where(c => c.Value == HttpMethod.Put);
			if (toPut.Any())
			{
				await PutDataArrayAsync(toPut.Select(c => c.Key).ToList());
				dataArray.RemoveAll(c => c.Value == HttpMethod.Put);
			}
		}
	}
}
