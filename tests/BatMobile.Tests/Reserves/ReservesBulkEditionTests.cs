using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Skeleton.Framework;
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
        /// <summary>
        /// Each case creates two reserves. Confirming the question must store STATE_CLOS on both,
        /// and declining must leave both in STATE_LEVE.
        /// </summary>
        [Theory]
        [InlineData(true, ReserveModelBase.STATE_CLOS)]
        [InlineData(false, ReserveModelBase.STATE_LEVE)]
        public void NewState_IsSavedOnEachReserveOnceConfirmed(bool confirmed, int expected) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserves = new[] { await s.AddReserveAsync("A", null), await s.AddReserveAsync("B", null) };
            var list = await s.OpenListAsync();
            // [⋮] multiple edition, select all, confirm.
            ReserveSite.Tap(Wording.Business.multipleEdition, "menu");
            // The "select all" item is found by its command, so the tap selects every reserve in
            // the list.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is SkeletonToolBarItem i && i.Command == list.SwitchAllCommand).Number);
            ReserveSite.Tap("<f00c>");
            ReservesBulkEditionPopup popup = null;
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ReservesBulkEditionPopup>().SingleOrDefault()) != null);
            var vm = (ReservesBulkEditionPopupViewModel)popup.BindingContext;
            await AppTestHost.Until(() => vm.Fields?.Any() == true);

            // The field's drop-down, then its state row.
            ReserveSite.Tap("<f078>", "tap");
            ReserveSite.Tap(Wording.Business.stateTitle, "row");
            // The field's "closed" state button.
            await AppTestHost.Until(() => ReserveSite.Views<CustomRadioButton>(popup).Any());
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is CustomRadioButton b && Equals(b.CommandParameter, ReserveModelBase.STATE_CLOS)).Number);
            // The answer is queued before the validate tap so that the confirmation question
            // raised by that tap gets it.
            ReserveSite.Answer(confirmed);
            ReserveSite.Tap(Wording.Skeleton.validate, "button");
            // The popup closes only on confirmation: when declined it must still be on the stack,
            // when confirmed it must be gone.
            await AppTestHost.Until(() => ReserveSite.Asked.Any() && !vm.IsLoading && PopupNavigation.Instance.PopupStack.Contains(popup) != confirmed);

            // Exactly one question is asked in both cases, and it is the modification
            // confirmation.
            Assert.Single(ReserveSite.Asked, q => q == Wording.Business.defectsModificationConfirm);
            foreach (var r in reserves)
            {
                Assert.Equal(expected, (await ReserveSite.StoredAsync<ReserveOprModel>(r.Id)).State);
            }
        });
    }
}
