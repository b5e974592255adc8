/*
 * Shows export options bound to a MinuteExportOptionsViewModel and opens a secondary actions popup
 * placed at the secondary actions button. While the page is on screen it listens for
 * "ExpanderForceResize" messages from the view model and resizes the form expander. The hardware
 * back button does not close it.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Export.Options.Template;
using BatMobile.Services;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Export {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MinuteExportOptionsPopup : TemplatedPopupPage {

        public MutexAsyncCommand OpenTemplateActionsCommand { get; set; }

        /// <summary>The options' tile (their text and their selection), one for each selector.</summary>
        public DataTemplate OptionItemTemplate => this.CreateOptionItemTemplate ();

        /// <summary>
        /// The view model is set before InitializeComponent so XAML bindings resolve against it;
        /// OpenTemplateActionsAsync later casts BindingContext back to it.
        /// </summary>
        public MinuteExportOptionsPopup (MinuteExportOptionsViewModel vm) {
            this.BindingContext = vm;
            this.CloseCommand = new MutexAsyncCommand (() => this.CloseAsync ());
            this.OpenTemplateActionsCommand = new MutexAsyncCommand (this.OpenTemplateActionsAsync);
            this.InitializeComponent ();
        }

        private async Task OpenTemplateActionsAsync () {
            // Get location of button
            var location = DependencyService.Get<ILocationSpotter> ()?.GetCoordinates (this.secondaryActionsButton) ?? new Point ();
            var actionsPopup = new SecondaryExportActionsPopup (this.BindingContext as MinuteExportOptionsViewModel, location);
            await DisplayPopupService.Instance.PushPopupAsync (actionsPopup);
        }

        /// <summary>
        /// The argument is the message sender and is ignored; the generic signature fits the
        /// MessagingCenter callback.
        /// </summary>
        private void ForceResizeExpanders<T> (T a) {
            // only form is part of actual views so no updates are needed for generalExpander, which is outside of the viewport for scrolling.
            if (this.formExpander?.IsExpanded ?? false) {
                this.formExpander.ForceUpdateSize ();
            }
        }

        /// <summary>
        /// Returning true marks the press as handled, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed () {
            // Don't allow normal close
            return true;
        }

        protected override void OnAppearing () {
            base.OnAppearing ();

            MessagingCenter.Subscribe<MinuteExportOptionsViewModel> (this, "ExpanderForceResize", this.ForceResizeExpanders);
        }

        protected override void OnDisappearing () {
            base.OnDisappearing ();
            // The key matches the subscription, so a hidden page stops reacting to resize
            // messages.
            MessagingCenter.Unsubscribe<MinuteExportOptionsViewModel> (this, "ExpanderForceResize");
        }
    }
}
