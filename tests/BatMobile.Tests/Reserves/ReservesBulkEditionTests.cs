/*
 * Drives bulk edition of a site's reserves through the list's multiple-edition menu and its popup.
 * OpenBulkEditionAsync selects every reserve with the toolbar item bound to SwitchAllCommand,
 * confirms, and waits until the popup's fields are shown; each test then picks a field row from
 * the popup's drop-down. One test sets the closed state and validates, answering the confirmation
 * yes or no, and checks every stored reserve's state. The other test picks a past date on the
 * deadline field and waits for its warning label.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Skeleton.Framework;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Reserve.ReservesList.BulkEdition;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservesBulkEditionTests : SignedInTests
    {
        /// <summary>The site's reserves list, [⋮] multiple edition, select all, confirm: the bulk edition popup, once its fields are shown.</summary>
        private static async Task<(ReservesBulkEditionPopup, ReservesBulkEditionPopupViewModel)> OpenBulkEditionAsync(ReserveSite s)
        {
            var list = await s.OpenListAsync();
            ReserveSite.Tap(Wording.Business.multipleEdition, "menu");
            // The select-all item is matched by its command rather than by its text.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is SkeletonToolBarItem i && i.Command == list.SwitchAllCommand).Number);
            ReserveSite.Tap("<f00c>");
            ReservesBulkEditionPopup popup = null;
            // SingleOrDefault returns null until the popup is pushed, and the lambda keeps the
            // popup once it is found.
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ReservesBulkEditionPopup>().SingleOrDefault()) != null);
            var vm = (ReservesBulkEditionPopupViewModel)popup.BindingContext;
            // Fields is null before loading, hence the null-conditional check.
            await AppTestHost.Until(() => vm.Fields?.Any() == true);
            return (popup, vm);
        }

        /// <summary>
        /// If confirmed, both reserves are saved as closed; if refused, they keep the raised state
        /// that AddReserveAsync's first history gives them.
        /// </summary>
        [Theory]
        [InlineData(true, ReserveModelBase.STATE_CLOS)]
        [InlineData(false, ReserveModelBase.STATE_LEVE)]
        public void NewState_IsSavedOnEachReserveOnceConfirmed(bool confirmed, int expected) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserves = new[] { await s.AddReserveAsync("A", null), await s.AddReserveAsync("B", null) };
            var (popup, vm) = await OpenBulkEditionAsync(s);

            // The field's drop-down, then its state row.
            ReserveSite.Tap("<f078>", "tap");
            ReserveSite.Tap(Wording.Business.stateTitle, "row");
            // The field's "closed" state button.
            await AppTestHost.Until(() => ReserveSite.Views<CustomRadioButton>(popup).Any());
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is CustomRadioButton b && Equals(b.CommandParameter, ReserveModelBase.STATE_CLOS)).Number);
            // Answer also clears the alerts, so Asked holds only the questions raised by this
            // validation.
            ReserveSite.Answer(confirmed);
            ReserveSite.Tap(Wording.Skeleton.validate, "button");
            // The popup closes only on confirmation, so the test waits until its presence is the
            // opposite of confirmed.
            await AppTestHost.Until(() => ReserveSite.Asked.Any() && !vm.IsLoading && PopupNavigation.Instance.PopupStack.Contains(popup) != confirmed);

            // Exactly one question is expected: the modification confirmation.
            Assert.Single(ReserveSite.Asked, q => q == Wording.Business.defectsModificationConfirm);
            foreach (var r in reserves)
            {
                // Each reserve is reloaded from storage, not read from the list's copies.
                Assert.Equal(expected, (await ReserveSite.StoredAsync<ReserveOprModel>(r.Id)).State);
            }
        });

        /// <summary>The deadline field: a past date picked in its dialog shows the field's warning.</summary>
        [Fact]
        public void DeadlineField_PastDatePicked_ShowsItsWarning() => AppTestHost.Run(async () =>
        {
            // The form is limited to title and deadline, so the deadline row is offered in the
            // drop-down.
            var s = await ReserveSite.CreateAsync(formFields: new[] { "IntituleFieldId", "DateButoirFieldId" });
            await s.AddReserveAsync("A", null);
            var (popup, vm) = await OpenBulkEditionAsync(s);

            // The field's drop-down, then its deadline row; the field starts at today, with no warning.
            ReserveSite.Tap("<f078>", "tap");
            ReserveSite.Tap(Wording.Business.dateTitle, "row");
            await AppTestHost.Until(() => ReserveSite.Views<DateChoiceButton>(popup).Any());
            // Checked before the pick, so the later wait shows that the date caused the warning.
            Assert.DoesNotContain(HostScreen.Lines(), l => l.Text == Wording.Business.deadlineWarning);
            // Its date button, and three days ago picked in the date dialog.
            AppTestHost.PickedFile = DateTime.Today.AddDays(-3).ToString("d", CultureInfo.CurrentCulture);
            // Among the date choice buttons, only the Date-mode one opens the date dialog.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is DateChoiceButton b && b.DateMode == DateButoirModes.Date).Number);

            // Only a label showing the warning's exact text counts as shown.
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "label" && l.Text == Wording.Business.deadlineWarning));
        });
    }
}
