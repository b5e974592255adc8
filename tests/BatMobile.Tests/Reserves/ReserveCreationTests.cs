using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveCreationTests : SignedInTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PlusThenATapOnThePlan_TheWizardOrTheFullFormSavesTheReserveThereWithItsFirstHistory(bool fullForm) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var page = await s.OpenPlanAsync();
            var wizard = ReserveSite.Views<WizardCreationChecklist>().Single();

            ReserveSite.Tap("+", "button");
            // A tap on the plan at (100, 75) of its 200 x 300 page: the point (0.5, 0.25).
            HostScreen.TapAt(HostScreen.Find("", "plan"), 100, 75);
            await AppTestHost.Until(() => wizard.IsVisible);
            if (fullForm)
            {
                // The wizard's "full" (its pencil): the form, its title typed, saved by the bar's check.
                ReserveSite.Tap("<f303>", "tap");
                await AppTestHost.Until(() => ReserveSite.CurrentPage is ReserveFormPage);
                await AppTestHost.Until(() => !((ReserveFormViewModel)((ReserveFormPage)ReserveSite.CurrentPage).ViewModel).IsLoading);
                HostScreen.Type(HostScreen.Find("", "editor"), "Fissure");
                ReserveSite.Tap("<f00c>");
                await AppTestHost.Until(() => ReserveSite.CurrentPage == page);
            }
            else
                ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => !wizard.IsVisible);

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>((await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single().Id);
            Assert.Equal((s.Plan.Id, 0.5, 0.25), (saved.IdPlan, saved.PositionX, saved.PositionY));
            Assert.Single(saved.StateHistory);
            if (fullForm)
                Assert.Equal("Fissure", saved.Intitule);
        });
    }
}
