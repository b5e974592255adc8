using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveCreationTests : SignedInTests
    {
        [Fact]
        public void PlusThenATapOnThePlan_TheWizardSavesTheReserveThereWithItsFirstHistory() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var page = await s.OpenPlanAsync();
            var wizard = ReserveSite.Views<WizardCreationChecklist>().Single();

            ReserveSite.Tap("+", "button");
            // A tap on the plan at (100, 75) of its 200 x 300 page: the point (0.5, 0.25).
            HostScreen.TapAt(HostScreen.Find("", "plan"), 100, 75);
            await AppTestHost.Until(() => wizard.IsVisible);
            ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => !wizard.IsVisible);

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>((await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single().Id);
            Assert.Equal((s.Plan.Id, 0.5, 0.25), (saved.IdPlan, saved.PositionX, saved.PositionY));
            Assert.Single(saved.StateHistory);
        });
    }
}
