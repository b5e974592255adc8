using System.Linq;
using BatMobile.Host.Platform;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservesListTests : SignedInTests
    {
        /// <summary>The section's list, or all sites' list from the sites page.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnTheDefaultForm_TheListShowsItsRowsAndSearches(bool allSites) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync(spaceForm: false);
            await s.AddReserveAsync("Fissure mur", null);
            await s.AddReserveAsync("Peinture", null);
            var vm = allSites ? await ReserveSite.OpenAllSitesListAsync() : await s.OpenListAsync();
            var rows = (ITemplatedItemsView<Cell>)ReserveSite.Views<ListView>().Single();
            Assert.Equal(2, rows.TemplatedItems.Count);

            // The bar's magnifier, then the word typed in the search box.
            ReserveSite.Tap("<f002>");
            HostScreen.Type(HostScreen.Find("", "search"), "fissure");
            await AppTestHost.Until(() => vm.DisplayedReserves.Count == 1);

            Assert.Equal("Fissure mur", vm.DisplayedReserves.Single().Model.Intitule);
            Assert.Single(rows.TemplatedItems);
        });
    }
}
