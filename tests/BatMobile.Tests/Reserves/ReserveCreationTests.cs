using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveCreationTests : SignedInTests
    {
        [Fact]
        public void QuickCreation_SavesTheReserveOnThePlanWithItsFirstHistory() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var vm = new PlanViewModel(s.Site, s.Plan, s.Service);
            vm.PlanTappedCommand.Execute(new Point(0.5, 0.25));
            await AppTestHost.Until(() => vm.CreationWizardOpened);
            vm.AddQuickCreationCommand.Execute(null);
            await AppTestHost.Until(() => !vm.CreationWizardOpened);

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>((await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single().Id);
            Assert.Equal(s.Plan.Id, saved.IdPlan);
            Assert.Single(saved.StateHistory);
        });
    }
}
