using System.Linq;
using BatMobile.SDK.Controls;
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
        [Theory]
        [InlineData(true, ReserveModelBase.STATE_CLOS)]
        [InlineData(false, ReserveModelBase.STATE_LEVE)]
        public void NewState_IsSavedOnEachReserveOnceConfirmed(bool confirmed, int expected) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserves = new[] { await s.AddReserveAsync("A", null), await s.AddReserveAsync("B", null) };
            var list = await s.OpenListAsync();
            var page = (ReservesListPage)ReserveSite.CurrentPage;
            // [⋮] multiple edition, select all, confirm.
            ReserveSite.Tap(Wording.Business.multipleEdition, "menu");
            page.ToolbarStandaloneItems.Single(i => i.Command == list.SwitchAllCommand).Command.Execute(null);
            page.ToolbarStandaloneItems.Single(i => i.Text == "\uF00C").Command.Execute(null);
            ReservesBulkEditionPopup popup = null;
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ReservesBulkEditionPopup>().SingleOrDefault()) != null);
            var vm = (ReservesBulkEditionPopupViewModel)popup.BindingContext;
            await AppTestHost.Until(() => vm.Fields?.Any() == true);

            ReserveSite.Views<FilterableComboBox>(popup).Single().SelectedItem = vm.Fields.Single(f => f.Fields.Single() is StateFieldViewModel);
            ((StateFieldViewModel)vm.SelectedField.Fields.Single()).SetStateCommand.Execute(ReserveModelBase.STATE_CLOS);
            ReserveSite.Answer(confirmed);
            ReserveSite.Tap(Wording.Skeleton.validate, "button");
            await AppTestHost.Until(() => ReserveSite.Asked.Any() && !vm.IsLoading && PopupNavigation.Instance.PopupStack.Contains(popup) != confirmed);

            Assert.Single(ReserveSite.Asked, q => q == Wording.Business.defectsModificationConfirm);
            foreach (var r in reserves)
            {
                Assert.Equal(expected, (await ReserveSite.StoredAsync<ReserveOprModel>(r.Id)).State);
            }
        });
    }
}
