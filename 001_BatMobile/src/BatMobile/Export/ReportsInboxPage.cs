/*
 * Opens an actions popup for an inbox item, bound to the tapped element's data and placed at that
 * element's on-screen coordinates when a location service is available.
 */
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFG = SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsInboxPage : PageSkeleton
    {
        public XFG.MutexAsyncCommand<object> OpenItemOptionsCommand { get; set; }

        private async Task OpenItemActionsAsync(object element)
        {
            // Any other argument is ignored and no popup opens.
            if (element is VisualElement visualElement)
            {
                // With no ILocationSpotter registered, the popup still opens, placed at (0,0).
                var location = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(visualElement) ?? new Point();

                // The popup gets the element's BindingContext, so it acts on whatever item the
                // view is bound to, not on the view itself.
                var actionsPopup = new InboxItemActionsPopup(visualElement.BindingContext, location);
                await DisplayPopupService.Instance.PushPopupAsync(actionsPopup);
            }
        }
    }
}
