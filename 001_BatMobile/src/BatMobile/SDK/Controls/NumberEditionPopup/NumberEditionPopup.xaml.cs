/*
 * A popup page for editing one number, bound to a NumberEditionViewModel. When the entry is
 * completed, the popup asks the view model to close it, which also resolves the value the caller
 * is awaiting. The entry takes focus when the page appears.
 */
using BatMobile.SDK.Controls.FontControls;
using PCLStorage;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using SolbeRia.PCL.SDK.Utils;
using System;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Popups;
using BatMobile.Services;

namespace BatMobile.SDK.Controls.NumberEditionPopup
{
    public partial class NumberEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.PopupPageBase
    {
        public NumberEditionPopup(NumberEditionViewModel vm)
        {
            BindingContext = vm;
            InitializeComponent();
        }

        private async void OnEntryCompleted(object sender, EventArgs e)
        {
            var pageContext = BindingContext;

            if (pageContext is NumberEditionViewModel vm)
            {
                // Closing goes through the view model so that it records the current Value before
                // it removes this popup.
                await vm.ClosePopup(this);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            valueEntry.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button leaves the popup
            // open.
            return true;
        }
    }

}
