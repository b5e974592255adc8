using System.Linq;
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

            vm.SearchViewModel.SearchWord = "fissure";
            await vm.SearchViewModel.SearchCommand.ExecuteAsync();

            Assert.Equal("Fissure mur", vm.DisplayedReserves.Single().Model.Intitule);
            Assert.Single(rows.TemplatedItems);
        });
    }
}
