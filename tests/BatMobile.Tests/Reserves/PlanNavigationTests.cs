/*
 * Checks that a plan page offers a next-plan arrow as soon as it opens. A second plan, P2, is
 * saved under the site's root zone beside ReserveSite's P1, then P1 is opened. Tapping the "›"
 * button must leave the current PlanPage's view model holding P2.
 */
using BatMobile.Host.Platform;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Plan;
using BatMobile.Skeleton.Save;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class PlanNavigationTests : SignedInTests
    {
        [Fact]
        public void NextPlanArrow_IsOfferedWhenThePlanOpensAndShowsTheNextPlan() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // P2 gets the same root zone as its predecessor as P1 and is saved with SaveForImport,
            // as a sync would leave it.
            await new PlanModel(s.Site.Id, IdFactory.CreateId(typeof(PlanModel))) { Label = "P2", Predecessor = await s.Site.GetRootZoneAsync(), PlanScales = new PlanScales() }.SaveForImport();
            await s.OpenPlanAsync();

            ReserveSite.Tap("\u203A", "button");

            await AppTestHost.Until(() => ((PlanViewModel)((PlanPage)ReserveSite.CurrentPage).ViewModel).Plan.Label == "P2");
        });
    }
}
