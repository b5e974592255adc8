/*
 * Copies a placed reserve from its plan pin and pastes it elsewhere. A long press on the pin
 * "number1", with "copy" chosen in the action sheet, fills the plan's reserves cache. A long tap
 * on the plan, with "paste" chosen, opens a ReservesCacheSelector, and tapping its row creates the
 * copy. The copy is found as the site's reserve other than the original, and its stored title and
 * position are checked.
 */
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Reserve.OPR;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservePasteTests : SignedInTests
    {
        [Fact]
        public void PinCopiedThenPastedByALongTap_ACopyIsSavedAtThatPoint() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // The original is placed at (0.25, 0.5), so its position differs from the paste point
            // (0.5, 0.25).
            var original = await s.AddReserveAsync("Fissure", new Point(0.25, 0.5));
            var vm = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
            await AppTestHost.Until(() => vm.LocalizedReserves.Any());

            // A long press on the pin, then "copy" in the sheet.
            ReserveSite.Answer(true, Wording.Skeleton.copy);
            HostScreen.Hold(HostScreen.Find("number1", "button"));
            // Waits until the cache holds the copied reserve and the "copied" notification popup
            // is shown.
            await AppTestHost.Until(() => vm.ReservesCache.Cache.Any() && PopupNavigation.Instance.PopupStack.OfType<BatMobile.SDK.Controls.Notification.NotificationPopup>().Any());
            // The "copied" notice closed by the back button.
            HostScreen.Back();
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Any());

            // A long tap on the plan (the page's point (0.5, 0.25)), "paste", then the cached reserve's row.
            ReserveSite.Answer(true, Wording.Skeleton.paste);
            // The plan's PDF page is 200 x 300 and is shown whole, so holding at (100, 75) is the
            // page point (100/200, 75/300) = (0.5, 0.25).
            HostScreen.Hold(HostScreen.Find("", "plan"), 100, 75);
            ReservesCacheSelector selector = null;
            await AppTestHost.Until(() => (selector = PopupNavigation.Instance.PopupStack.OfType<ReservesCacheSelector>().SingleOrDefault()) != null);
            ReserveSite.Tap("Fissure", "row");
            await AppTestHost.Until(() => vm.LocalizedReserves.Count == 2);

            var copy = (await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single(r => r.Id != original.Id);
            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(copy.Id);
            Assert.Equal("Fissure", saved.Intitule);
            // The copy takes the pasted point, not the original's (0.25, 0.5), and lies on the
            // plan.
            Assert.Equal((0.5, 0.25, false), (saved.PositionX, saved.PositionY, saved.IsOutOfPlan));
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<ReservesCacheSelector>());
        });
    }
}
