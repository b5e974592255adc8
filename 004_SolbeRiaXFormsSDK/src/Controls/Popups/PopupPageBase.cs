/*
 * Subclasses the Rg.Plugins.Popup PopupPage without adding any behavior or state.
 */
namespace SolbeRia.XForms.SDK.Controls.Popups
{
    public class PopupPageBase : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopupPageBase()
        {
        }
    }
}
