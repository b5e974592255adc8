/*
 * Contract for asynchronously showing, pushing and closing popup pages, closing all of them at
 * once, and displaying a titled message with a close button.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace BatMobile.SDK.Controls.PhotoGallery
{
    public interface IDisplayPopupService
    {
        Task ShowPopupAsync(PopupPage popup);
        Task PushPopupAsync(PopupPage popup);
        Task ClosePopupAsync(PopupPage popup);
        Task CloseAllPopupAsync();
        Task MessageAsync(string title, string msg, string closeButton);
    }
}
