using System.Linq;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList.BulkEdition;
using BatMobile.Site.Reserve.Resolver;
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
            var vm = new ReservesBulkEditionPopupViewModel(reserves.Select(r => r.Accept<ReserveItemViewModel>(new ReserveItemViewModelResolver(s.Service))).ToList(), s.Service);
            await vm.LoadVMAsync(s.Site);
            vm.SelectedField = vm.Fields.Single(f => f.Fields.Single() is StateFieldViewModel);
            ((StateFieldViewModel)vm.SelectedField.Fields.Single()).SetStateCommand.Execute(ReserveModelBase.STATE_CLOS);
            ReserveSite.Answer(confirmed);

            await vm.ValidateAsync();

            Assert.Single(ReserveSite.Asked, q => q == Wording.Business.defectsModificationConfirm);
            foreach (var r in reserves)
            {
                Assert.Equal(expected, (await ReserveSite.StoredAsync<ReserveOprModel>(r.Id)).State);
            }
        });
    }
}
