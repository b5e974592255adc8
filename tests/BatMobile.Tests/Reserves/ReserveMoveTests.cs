using System;
using System.Linq;
using System.Threading;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveMoveTests : SignedInTests
    {
        [Fact]
        public void DroppingAPinOnThenOffThePlan_SavesEachPosition() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserve = await s.AddReserveAsync("Fissure", null);
            var vm = new PlanViewModel(s.Site, s.Plan, s.Service);
            await vm.InitAsync();
            await vm.DisplayElementsAsync(CancellationToken.None);
            var pin = vm.OffPlanReserves.Single();
            Func<System.Threading.Tasks.Task<ReserveOprModel>> stored = () => ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);

            vm.PositionReserveOnPlanCommand.Execute(new DroppableEffectArgs(null, pin, new Point(10, 10), null));
            await AppTestHost.Until(() => vm.LocalizedReserves.Contains(pin));
            Assert.Empty(vm.OffPlanReserves);
            Assert.False((await stored()).IsOutOfPlan);

            vm.SetReserveOutOfPlanCommand.Execute(new DroppableEffectArgs(null, pin, Point.Zero, null));
            await AppTestHost.Until(() => vm.OffPlanReserves.Contains(pin));
            Assert.Empty(vm.LocalizedReserves);
            Assert.True((await stored()).IsOutOfPlan);
        });
    }
}
