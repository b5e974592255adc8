using System;
using System.Linq;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using SolbeRia.XForms.PdfViewer;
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
            var vm = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
            await AppTestHost.Until(() => vm.OffPlanReserves.Any());
            var pin = vm.OffPlanReserves.Single();
            Func<System.Threading.Tasks.Task<ReserveOprModel>> stored = () => ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            // The drop targets, as the platform's drag and drop finds them, and the drop as it hands it over (in the target's pixels).
            var targets = ReserveSite.Views<View>().Where(v => v.Effects.OfType<DroppableEffect>().Any()).ToList();
            void Drop(View target, Point position) => DroppableEffect.GetDropCommand(target).Execute(new DroppableEffectArgs(null, pin, position, null));

            Drop(targets.OfType<LayeredPdfView>().Single(), new Point(100, 150));
            await AppTestHost.Until(() => vm.LocalizedReserves.Contains(pin));
            Assert.Empty(vm.OffPlanReserves);
            Assert.Equal((0.5, 0.5, false), ((await stored()).PositionX, (await stored()).PositionY, (await stored()).IsOutOfPlan));

            Drop(targets.OfType<StackLayout>().Single(), Point.Zero);
            await AppTestHost.Until(() => vm.OffPlanReserves.Contains(pin));
            Assert.Empty(vm.LocalizedReserves);
            Assert.True((await stored()).IsOutOfPlan);
        });
    }
}
