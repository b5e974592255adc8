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

        /// <summary>The filters' creation date: its "to" date picked keeps the reserves created during that day.</summary>
        [Fact]
        public void CreationDateFilter_KeepsTheReservesOfItsLastDay() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            foreach (int daysAgo in new[] { 2, 1, 0 })
            {
                var reserve = await s.AddReserveAsync($"Fissure {daysAgo}", null);
                reserve.StateHistory.First().Date = System.DateTime.Today.AddDays(-daysAgo).AddHours(10).ToUniversalTime();
                await reserve.Save();
            }
            var vm = await s.OpenListAsync();
            await AppTestHost.Until(() => vm.DisplayedReserves.Count == 3);

            // The filters' creation date, its "to" date set to yesterday, the drawers left by their arrows.
            ReserveSite.Tap("<e17c>", "tool");
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "row" && l.Text.Contains(Wording.Business.defectCreationDate)));
            ReserveSite.Tap(Wording.Business.defectCreationDate, "row");
            await AppTestHost.Until(() => HostScreen.Lines().Count(l => l.Kind == "tap" && l.Text.EndsWith("| <f00d>")) == 2);
            // The "to" date picked in its dialog (which the host doesn't open for a list row's picker): yesterday, as the picker gives it.
            var filter = (BatMobile.SDK.Controls.Filters.DateFilterViewModel)HostScreen.CurrentPage().BindingContext;
            filter.ToDate = System.DateTime.SpecifyKind(System.DateTime.Today.AddDays(-1), System.DateTimeKind.Local);
            for (int i = 0; i < 2; i++)
            {
                var drawer = HostScreen.CurrentPage();
                ReserveSite.Tap("<f060>", "tap");
                await AppTestHost.Until(() => HostScreen.CurrentPage() != drawer);
            }
            await AppTestHost.Until(() => !vm.IsLoading && vm.DisplayedReserves.Count != 3);

            Assert.Equal(new[] { "Fissure 1", "Fissure 2" }, vm.DisplayedReserves.Select(r => r.Model.Intitule).OrderBy(t => t));
        });
    }
}
