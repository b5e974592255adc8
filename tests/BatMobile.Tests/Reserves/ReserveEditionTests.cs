using System.Linq;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton.Save;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveEditionTests : SignedInTests
    {
        [Fact]
        public void Validating_SavesTheNewStateAndAddsItToTheHistory() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserve = await s.AddReserveAsync("Fissure", new Xamarin.Forms.Point(0.5, 0.5));
            var form = new ReserveFormViewModel(reserve.Accept<ReserveEditionViewModelBase>(new ReserveEditionViewModelResolver(s.Service)), s.Service);
            await form.InitAsync();

            form.DescriptionVM.SetStateCommand.Execute(ReserveModelBase.STATE_CLOS);
            Assert.True(await form.ValidateFormPageAsync(false));

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            Assert.Equal(ReserveModelBase.STATE_CLOS, saved.State);
            Assert.Equal(new[] { ReserveModelBase.STATE_LEVE, ReserveModelBase.STATE_CLOS }, saved.OrderedStateHistory.Select(h => h.State));
        });
    }
}
