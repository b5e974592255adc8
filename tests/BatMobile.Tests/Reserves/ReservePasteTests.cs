using System.Linq;
using System.Threading;
using BatMobile.Database.Accessors;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Reserve.OPR;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservePasteTests : SignedInTests
    {
        // The built PlanPage binds no long tap (its XAML has none; PlanPage.4's handlers are another version's quick
        // creation), so the paste runs through the command the long tap calls, LongTapPositionActionsCommand.
        [Fact]
        public void LongTapPaste_CreatesACopyOfTheCachedReserveAtThatPoint() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var original = await s.AddReserveAsync("Fissure", null);
            var vm = new PlanViewModel(s.Site, s.Plan, s.Service);
            await vm.InitAsync();
            await vm.DisplayElementsAsync(CancellationToken.None);
            await vm.ReservesCache.AddReserve(vm.OffPlanReserves.Single());
            ReserveSite.Answer(true, Wording.Skeleton.paste);

            vm.LongTapPositionActionsCommand.Execute(new Point(0.5, 0.25));
            ReservesCacheSelector selector = null;
            await AppTestHost.Until(() => (selector = PopupNavigation.Instance.PopupStack.OfType<ReservesCacheSelector>().SingleOrDefault()) != null);
            selector.ReserveTappedCommand.Execute(vm.ReservesCache.Cache.Single());
            await AppTestHost.Until(() => vm.LocalizedReserves.Any());

            var copy = (await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single(r => r.Id != original.Id);
            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(copy.Id);
            Assert.Equal("Fissure", saved.Intitule);
            Assert.Equal((0.5, 0.25, false), (saved.PositionX, saved.PositionY, saved.IsOutOfPlan));
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<ReservesCacheSelector>());
        });
    }
}
