/*
 * Popup page for editing subcontractor information, bound to the reserve edition view model it is
 * given. Its sign command runs that view model's subcontractor signature command, then raises
 * change notifications for the signature-derived properties, which recompute from the quitus
 * edition view model on each read. Closing first updates the subcontractor reserve through the
 * quitus view model, then closes the popup through the display popup service. The back button is
 * swallowed, so the popup is dismissed through the close command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubcontractorInfosEditor : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        public SubcontractorInfosEditor(BatMobile.Site.Reserve.Edition.ReserveEditionViewModelBase revmb)
        {
            BindingContext = revmb;
            // The commands are assigned before InitializeComponent because SignCommand raises no
            // change notification, so XAML bindings must find it already set when they load.
            CloseCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand(CloseAsync);
            SignCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand(SignAsync);
            
            InitializeComponent();
        }

        public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand SignCommand { get; private set; }

        private async System.Threading.Tasks.Task SignAsync()
        {
            var context = BindingContext;
            var resvm = context as BatMobile.Site.Reserve.Edition.ReserveEditionSubcontractorViewModel;
            // Signing happens only when the context is the subcontractor view model and its
            // command accepts the subcontractor signature mode; otherwise nothing is raised.
            if (resvm != null && resvm.SignCommand.CanExecute(BatMobile.Site.Reserve.OBVOBEX.QuitusSignatureMode.Subcontractor))
            {
                await resvm.SignCommand.ExecuteAsync(BatMobile.Site.Reserve.OBVOBEX.QuitusSignatureMode.Subcontractor);
                // These computed properties never notify on their own, so they are refreshed here
                // after the signature may have changed.
                OnPropertyChanged("SubcontractorSignature");
                OnPropertyChanged("ShowSignature");
                OnPropertyChanged("AddSignatureLabel");
            }
        }

        async System.Threading.Tasks.Task CloseAsync()
        {
            var context = BindingContext;
            var resvm = context as BatMobile.Site.Reserve.Edition.ReserveEditionSubcontractorViewModel;
            if (resvm != null)
            {
                if (resvm.QuitusEditionViewModel != null)
                {
                    // The reserve update finishes before the popup closes; a missing quitus view
                    // model skips it and just closes.
                    await resvm.QuitusEditionViewModel.UpdateSubcontractorReserveAsync(false);
                }
            }
            await BatMobile.Services.DisplayPopupService.Instance.ClosePopupAsync(this);

        }

        public bool ShowSignature
        {
            get
            {
                var context = this.BindingContext;
                var vm = context as BatMobile.Site.Reserve.Edition.ReserveEditionSubcontractorViewModel;
                // True only when a non-empty signature string exists; a null view model, quitus
                // view model or reserve yields false.
                return vm != null && !string.IsNullOrEmpty(vm.QuitusEditionViewModel?.SubcontractorReserve?.Signature);
            }
        }

        public string AddSignatureLabel
        {
            get
            {
                return ShowSignature ? BatMobile.Wording.Business.editYourSignature : BatMobile.Wording.Business.addYourSignature;
            }
        }

        public ImageSource SubcontractorSignature
        {
            get
            {
                var context = this.BindingContext;
                var vm = context as BatMobile.Site.Reserve.Edition.ReserveEditionSubcontractorViewModel;
                if (vm != null)
                {
                    return vm.QuitusEditionViewModel?.SubcontractorSignature;
                }
                return null;
            }
        }

        /// <summary>
        /// Returning true consumes the back press, so the popup cannot bypass the reserve update in
        /// CloseAsync.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
