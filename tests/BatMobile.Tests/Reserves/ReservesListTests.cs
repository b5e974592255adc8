using System.Linq;
using BatMobile.Site.Reserve.ReservesList;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservesListTests : SignedInTests
    {
        [Fact]
        public void Search_ShowsOnlyTheMatchingReserves() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure mur", null);
            await s.AddReserveAsync("Peinture", null);
            var vm = new ReservesListViewModel(s.Service, s.Site, s.Plan, null, null);
            await vm.InitAsync();
            Assert.Equal(2, vm.DisplayedReserves.Count);

            await vm.ApplySearch("fissure");

            Assert.Equal("Fissure mur", vm.DisplayedReserves.Single().Model.Intitule);
        });
    }
}
