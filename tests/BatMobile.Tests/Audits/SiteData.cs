using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Tests.Data;

namespace BatMobile.Tests.Audits
{
    /// <summary>
    /// A signed-in session with its own database (<see cref="DataSession"/>) holding one site, as a
    /// sync leaves it: the site, its root zone and a plan in that zone.
    /// </summary>
    internal static class SiteData
    {
        public static async Task<(DataSession Session, SiteModel Site, ZoneModel Zone, PlanModel Plan)> OpenAsync()
        {
            var session = await DataSession.CreateAsync();
            var site = new SiteModel(IdFactory.CreateId(typeof(SiteModel)));
            var zone = new ZoneModel(site.Id, site.RootZoneId) { Label = "Root" };
            var plan = new PlanModel(site.Id, IdFactory.CreateId(typeof(PlanModel))) { Label = "Plan A", Predecessor = zone };
            await site.SaveForImport();
            await zone.SaveForImport();
            await plan.SaveForImport();
            return (session, site, zone, plan);
        }
    }
}
