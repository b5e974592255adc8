/*
 * Drags a reserve's pin between the plan and the off-plan strip with the host's drag gesture.
 * After each drop it checks both of the plan view model's collections and the stored reserve's
 * position and off-plan flag. A second test swaps a pin button's long press command for a plain
 * Command and checks that holding the pin passes the pin's reserve view model to it.
 */
using System;
using System.Linq;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using Xamarin.Forms;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveMoveTests : SignedInTests
    {
        [Fact]
        public void DroppingAPinOnThenOffThePlan_SavesEachPosition() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // A null position leaves the reserve off the plan, so its pin starts in
            // OffPlanReserves.
            var reserve = await s.AddReserveAsync("Fissure", null);
            var vm = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
            await AppTestHost.Until(() => vm.OffPlanReserves.Any());
            var pin = vm.OffPlanReserves.Single();
            // Each call goes through StoredAsync, so every read after a drop sees the database's
            // latest values.
            Func<System.Threading.Tasks.Task<ReserveOprModel>> stored = () => ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            // The off-plan pin dragged onto the plan's drop target where the middle of its page shows.
            ReserveSite.Views<SolbeRia.XForms.PdfViewer.DocumentView>().Single().TransformPosition(0.5, 0.5, out double x, out double y);
            // The first drop target is the plan; TransformPosition maps the page point (0.5, 0.5)
            // to the view coordinates passed as the drop point.
            HostScreen.Drag(HostScreen.Find("number1", "row"), HostScreen.Lines().First(l => l.Kind == "drop").Number, x, y);
            await AppTestHost.Until(() => vm.LocalizedReserves.Contains(pin));
            Assert.Empty(vm.OffPlanReserves);
            // Each of the three reads reloads from the database.
            Assert.Equal((0.5, 0.5, false), ((await stored()).PositionX, (await stored()).PositionY, (await stored()).IsOutOfPlan));

            // Then the pin, now on the plan, dragged onto the off-plan strip (the second drop target).
            HostScreen.Drag(HostScreen.Find("number1", "button"), HostScreen.Lines().Where(l => l.Kind == "drop").Last().Number);
            await AppTestHost.Until(() => vm.OffPlanReserves.Contains(pin));
            Assert.Empty(vm.LocalizedReserves);
            Assert.True((await stored()).IsOutOfPlan);
        });

        /// <summary>A pin's long press given a plain (not generic) command: the long press runs it on the pin's reserve.</summary>
        [Fact]
        public void APinsLongPress_RunsAPlainCommand() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", new Point(0.5, 0.5));
            var vm = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
            await AppTestHost.Until(() => vm.LocalizedReserves.Any());
            // This stays null until the replaced command runs.
            object pressed = null;
            var line = HostScreen.Lines().Single(l => l.Kind == "button" && l.Text.Contains("number1"));
            ((BatMobile.SDK.Controls.Buttons.ExtendedButton)line.View).LongPressCommand = new Command(p => pressed = p);

            // Set before the hold so that any alert or action sheet it raises is answered true
            // with the cancel choice.
            ReserveSite.Answer(true, Wording.Skeleton.cancel);
            HostScreen.Hold(line.Number);
            await AppTestHost.Until(() => pressed != null);
            // Assert.Same requires the command parameter to be the very object held in
            // LocalizedReserves.
            Assert.Same(vm.LocalizedReserves.Single(), pressed);
        });
    }
}
