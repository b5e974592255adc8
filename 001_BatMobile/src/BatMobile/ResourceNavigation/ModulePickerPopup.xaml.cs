/*
 * Lets the user pick one reserve module and hands the choice back as a task. The constructor
 * subscribes one weak handler to the selection event of every module in the view model's two
 * lists. Picking a module or running the close command removes those subscriptions, completes the
 * pending task with the module or null, and closes all popups. SelectModuleAsync must be called
 * before a selection, or the result goes nowhere.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.ResourceNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModulePickerPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Kept in a field so that the same Handler delegate added in the constructor is the one
        /// removed later.
        /// </summary>
        private WeakEventHandler<System.EventArgs> _moduleSelectedHandler;
        /// <summary>
        /// Null until SelectModuleAsync runs.
        /// </summary>
        private TaskCompletionSource<Site.Reserve.ReserveModules.ReserveModule> _tcs;

        /// <summary>
        /// initialize the component within the constructor
        /// </summary>
        /// <param name="vm">Vm.</param>
        public ModulePickerPopup (ModulePickerViewModel vm)
        {
            BindingContext = vm;

            _moduleSelectedHandler = new WeakEventHandler<System.EventArgs>(Module_ModuleSelected);
            ClosePopupCommand = new MutexAsyncCommand(ClosePopup);

            // Union drops modules that appear in both lists, so each is subscribed only once.
            foreach (var module in vm.OprModules.Union(vm.NonOprModules))
            {
                module.ModuleSelected += _moduleSelectedHandler.Handler;
            }

            InitializeComponent ();
        }

        // -------------------------------------------------------------
        #region Commands

        public MutexAsyncCommand ClosePopupCommand { get; private set; }

        #endregion

        // -------------------------------------------------------------
        #region Private

        /// <summary>
        /// Cancel this popup
        /// </summary>
        private async Task ClosePopup()
        {
            UnsubscribeEvent();
            // A null result tells the awaiting caller that nothing was picked.
            _tcs?.SetResult(null);
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        }

        /// <summary>
        /// unsubscribe event
        /// </summary>
        private void UnsubscribeEvent()
        {
            // If the binding context is no longer this view model type, nothing is unsubscribed.
            var _vm = this.BindingContext as ModulePickerViewModel;
            if (_vm == null)
                return;

            foreach (var module in _vm.OprModules.Union(_vm.NonOprModules))
            {
                module.ModuleSelected -= _moduleSelectedHandler.Handler;
            }
        }

        /// <summary>
        /// Module select event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void Module_ModuleSelected(object sender, System.EventArgs e)
        {
            var pickerVM = sender as PickerModuleViewModel;
            // Events from any other sender type are ignored, and the popup stays open.
            if (pickerVM == null)
                return;

            // Unsubscribing first means later taps on other modules no longer reach this handler.
            UnsubscribeEvent();
            _tcs?.SetResult(pickerVM.Model);
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        }

        #endregion

        // -------------------------------------------------------------
        #region Public

        public Task<Site.Reserve.ReserveModules.ReserveModule> SelectModuleAsync()
        {
            // Each call replaces the previous source, so only the latest returned task receives
            // the result.
            _tcs = new TaskCompletionSource<Site.Reserve.ReserveModules.ReserveModule>();
            return _tcs.Task;
        }

        #endregion
    }
}
