using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservesListTests : SignedInTests
    {
        [Fact]
        public void OnTheDefaultForm_TheListShowsItsRowsAndSearches() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync(spaceForm: false);
            await s.AddReserveAsync("Fissure mur", null);
            await s.AddReserveAsync("Peinture", null);
            var vm = await s.OpenListAsync();
            var rows = (ITemplatedItemsView<Cell>)ReserveSite.Views<ListView>().Single();
            Assert.Equal(2, rows.TemplatedItems.Count);

            vm.SearchViewModel.SearchWord = "fissure";
            await vm.SearchViewModel.SearchCommand.ExecuteAsync();

            Assert.Equal("Fissure mur", vm.DisplayedReserves.Single().Model.Intitule);
            Assert.Single(rows.TemplatedItems);
        });
    }
}
