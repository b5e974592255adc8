using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using BatMobile.SDK.Controls.StateRadioButtons;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveEditionTests : SignedInTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EditedFromItsPinOrItsListRow_TheNewStateIsSavedAndAddedToTheHistory(bool fromPin) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserve = await s.AddReserveAsync("Fissure", new Point(0.5, 0.5));
            if (fromPin)
            {
                var plan = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
                await AppTestHost.Until(() => plan.LocalizedReserves.Any());
                ReserveSite.Tap("number1", "button"); // the pin
            }
            else
            {
                var list = await s.OpenListAsync();
                await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
                ReserveSite.Tap("<f054>", "tap"); // the row's chevron
            }
            await AppTestHost.Until(() => ReserveSite.CurrentPage is ReserveFormPage);
            var form = (ReserveFormViewModel)((ReserveFormPage)ReserveSite.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !form.IsLoading);

            // The description tab's "closed" state button.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is CustomRadioButton b && Equals(b.CommandParameter, ReserveModelBase.STATE_CLOS)).Number);
            // The navigation bar's check.
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => !(ReserveSite.CurrentPage is ReserveFormPage));

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            Assert.Equal(ReserveModelBase.STATE_CLOS, saved.State);
            Assert.Equal(new[] { ReserveModelBase.STATE_LEVE, ReserveModelBase.STATE_CLOS }, saved.OrderedStateHistory.Select(h => h.State));
        });
    }
}
