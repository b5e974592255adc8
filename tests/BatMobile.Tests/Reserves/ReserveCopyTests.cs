using System.Linq;
using System.Threading;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.Copy;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveCopyTests : SignedInTests
    {
        // The paste half (long tap "paste", then ReservesCacheSelector) needs that popup's XAML, which
        // loads only once compiled by XamlC.
        [Fact]
        public void Copying_KeepsACopyInTheSiteCache() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var original = await s.AddReserveAsync("Fissure", null);
            var vm = new PlanViewModel(s.Site, s.Plan, s.Service);
            await vm.InitAsync();
            await vm.DisplayElementsAsync(CancellationToken.None);

            await vm.ReservesCache.AddReserve(vm.OffPlanReserves.Single());

            var cached = (await ReserveSite.StoredAsync<CachedReserves>(CachedReserves.Prefix + s.Site.Id)).Reserves.Single();
            Assert.Equal("Fissure", cached.Intitule);
            Assert.NotEqual(original.Id, cached.Id);
        });
    }
}
