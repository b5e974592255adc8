/*
 * Subclasses the Rg.Plugins.Popup PopupPage without adding any members, which gives popup pages a
 * local base type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [Preserve(Conditional = true)]
    public class PopupPageBase : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopupPageBase()
        {
        }
    }
}
