/*
 * Roots each plan infos service at the route made of "public", "/chantiers", the site id,
 * "/plans/" and the plan id, with both ids fixed at construction.
 */
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.PlanInfos
{
	public abstract class SitePlanInfosServiceBase : SpacedService
	{
		protected string _siteId;
		protected string _planId;
		protected override string RelativeUrl => UrlBuilder.Combine("public", "/chantiers", _siteId, "/plans/", _planId);
		protected SitePlanInfosServiceBase(string siteId, string planId) : base(null)
		{
			_siteId = siteId;
			_planId = planId;
		}
	}
}
