/*
 * Checks the bar that the page skeleton draws above the sites page's content: its visibility,
 * title text, tappable title, primary item and overflow menu. It then opens settings from the
 * overflow and comes back with the bar's back button.
 */
using System.Linq;
using BatMobile.Sites;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Settings;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class NavigationBarTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void EveryPage_ShowsItsBarAboveItsContent_ItsTitleItemsOverflowAndBack() => AppTestHost.Run(async () =>
        {
            var sites = await SignedInAsync();
            var bar = Bar(sites);
            Assert.True(bar.IsVisible);
            // The page's own content sits in the same logical tree as the bar, under the
            // skeleton's grid.
            Assert.Contains(sites.Content, Views(sites));
            Assert.Contains("Space s1", Views(bar).OfType<Label>().Select(l => l.Text));
            // The bar holds exactly one tap recognizer, on a stack layout, and it runs the page's
            // title command.
            Assert.Same(sites.TitleCommand, Views(bar).OfType<StackLayout>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().Single().Command);
            Assert.Contains(sites.ToolBarItemsPrimary.Single(i => i.Text == "\uF021"), Views(bar).OfType<ContentButton>().Select(b => b.BindingContext));
            await TapOverflowItemAsync(sites, "\uF013");
            await Until(() => Nav.CurrentPage is SettingsPage);
            var settings = (SettingsPage)Nav.CurrentPage;
            // Raises appearing as showing the page would; the content is then expected to be set.
            settings.SendAppearing();
            Assert.NotNull(settings.Content);
            await TapAsync(Bar(settings), b => b.Command == ((PageSkeletonViewModelBase)settings.ViewModel).GoBackCommand);
            await Until(() => Nav.CurrentPage is SitesPage);
        });
    }
}
