/*
 * Shows, pushes and closes Rg.Plugins.Popup pages, one at a time or all at once, and shows a
 * message with a single close button; every call returns a task.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace SolbeRia.XForms.SDK.Services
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
