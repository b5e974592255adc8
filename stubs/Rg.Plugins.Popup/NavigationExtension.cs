// Replaces Rg.Plugins.Popup's INavigation extensions (package Rg.Plugins.Popup): they hand over to PopupNavigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAllAsync(animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}
