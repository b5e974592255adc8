using System;
using System.Globalization;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Host.Platform;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Site.CompteRendu.Views.Reunion;
using Xunit;

namespace BatMobile.Tests.Minutes
{
    public class MinuteInfosTests : SignedInTests
    {
        /// <summary>The meeting's date button opens the date dialog; the date typed there is stored when the page's check goes back.</summary>
        [Fact]
        public void MeetingDate_TypedInItsDialog_IsStored() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            // The menu's meeting section, then its information row.
            MinutesSpace.Tap(Wording.Minutes.meeting);
            HostScreen.Tap(HostScreen.Find("<f054> | " + Wording.Minutes.information, "row"));
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is ReunionInfosPage);

            // What the user types in the dialog (the test host answers it so).
            AppTestHost.PickedFile = new DateTime(2027, 1, 20).ToString("d", CultureInfo.CurrentCulture);
            HostScreen.Tap(HostScreen.Lines().First(l => l.Kind == "tap" && l.Text.StartsWith("<f073>")).Number);
            HostScreen.Tap(HostScreen.Find("<f00c>", "tap"));
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage);

            Assert.Equal(new DateTime(2027, 1, 20), (await MinutesAccessor.GetMinutesInfosAsync(minute.Id)).Date.ToLocalTime().Date);
        });
    }
}
