/*
 * Builds the views shown for one tree node on this PPSPS minute page. The header stacks a
 * MinutePpspspView above a label that shows the node's child-count text, and the content is a
 * narrow colored strip.
 */
using Xamarin.Forms;
using Humanizer;
using Microsoft.AppCenter.Crashes;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.SDK.Controls;
using BatMobile.Skeleton.Framework;
using BatMobile.Site.Models;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.TreeView;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    public partial class PpspsMinuteTreePage : PageSkeleton
    {
        #region Private Methods

        private object LoadHeaderDataTemplate()
        {
            var href = new MinutePpspspView();
            var childrenCount = new Label
            {
                Margin = new Thickness(10, 0, 0, 0)
            };
            // The path is resolved against the label's binding context, which must expose
            // Data.ChildrenCountInfo for the count to appear.
            childrenCount.SetBinding(Label.TextProperty, new Binding("Data.ChildrenCountInfo"));

            var headerContent = new StackLayout
            {
                Spacing = 2
            };
            headerContent.Children.Add(href);
            headerContent.Children.Add(childrenCount);
            return headerContent;
        }

        private object LoadContentTemplate()
        {
            // Width 10 with Start alignment keeps this as a thin vertical bar. The resource key
            // must exist and hold a Color, or the lookup or cast throws.
            var contentView = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 10,
                BackgroundColor =
                    (Color) Application.Current.Resources["MinuteNoteAlternateColor"]
            };
            return contentView;
        }

        #endregion
    }
}
