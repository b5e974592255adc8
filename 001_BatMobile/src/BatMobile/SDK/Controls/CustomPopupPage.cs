/*
 * Popup page whose background taps and back-button presses both go through an overridable Close
 * hook; background taps are ignored while the keyboard is shown.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class CustomPopupPage : PopupPageBase
    {
        protected override bool OnBackgroundClicked()
        {
            if(!DependencyService.Get<IKeyboardService>().IsKeyboardCurrentlyShown())
            {
                return base.OnBackgroundClicked() && Close();
            }
            return false;
        }

        protected virtual bool Close()
        {
            return true;
        }
        
        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels default back handling, so back navigation continues only when
            // Close returns true.
            return !Close();
        }
    }
}
