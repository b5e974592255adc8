/*
 * Synchronizes Client items of one site plan. The route appends "proprietaires" to the plan route,
 * request bodies use the "Proprietaires" key, and pending changes come from
 * PlanInfosChanges.ProprietairesChanges.
 */
using System.Collections.Generic;
using System.Net.Http;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.PlanInfos
{
	public class ProprietairesService : SitePlanInfosServiceBase<Client>
	{
		private static readonly string PROPRIETAIRES = "proprietaires";
		
		protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, PROPRIETAIRES);
		
        protected override string DataKey => "Proprietaires";

		public ProprietairesService(string siteId, string planId) : base(siteId, planId)
		{
		}
		
		protected override List<KeyValuePair<Client, HttpMethod>> GetChangesFromPlanInfos(PlanInfosChanges planInfosChanges) => planInfosChanges.ProprietairesChanges;
	}
}
