using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;

namespace BatMobile.Tests.Audits
{
    /// <summary>
    /// A user signed in the app's own way (<see cref="Site.SiteData"/>) with one site, as a sync leaves it: the site, its
    /// root zone and a plan in that zone. Tests sign out after each test (<see cref="SignedInTests"/>).
    /// </summary>
    internal static class SiteData
    {
        public static async Task<(SiteModel Site, ZoneModel Zone, PlanModel Plan)> OpenAsync()
        {
            var d = await Site.SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            return (d.Site, d.Root, plan);
        }
    }
}
