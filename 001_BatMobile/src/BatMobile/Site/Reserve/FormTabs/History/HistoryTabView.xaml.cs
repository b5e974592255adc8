/*
 * Handles a child-added event by animating the history scroll view to the end of its frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryTabView : ContentView
    {
        void StackLayout_ChildAdded(System.Object sender, Xamarin.Forms.ElementEventArgs e)
        {
            // The returned task is not awaited, so the handler returns while the scroll animation
            // runs.
            this.histoScrollView.ScrollToAsync(this.histoFrame, ScrollToPosition.End, true);
        }
    }
}
