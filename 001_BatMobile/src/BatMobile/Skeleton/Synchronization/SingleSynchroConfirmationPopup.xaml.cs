/*
 * Shows a modal confirmation popup for one synchronization and gives the awaiting caller the
 * user's choice along with the parameters edited in the popup. LaunchConfirmationProcessAsync
 * shows the popup, then waits on a task completion source. The cancel and confirm commands both
 * close the popup and complete that source, with false or true. The back button is swallowed, so
 * the wait ends only through these commands.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Skeleton.Synchronization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleSynchroConfirmationPopup : TemplatedPopupPage
    {

        #region Fields

        /// <summary>
        /// Replaced on each launch. Its task is what LaunchConfirmationProcessAsync returns to the
        /// caller.
        /// </summary>
        TaskCompletionSource<(bool result, SynchronizationParameters parameters)> _tcs;

        #endregion

        #region Properties

        public SynchronizationParametersViewModel SynchroParametersVM { get; set; }
        public MutexAsyncCommand CancelCommand { get; set; }
        public MutexAsyncCommand ConfirmCommand { get; set; }
        public Command TogglePlanSynchronizationCommand { get; set; }

        #endregion

        #region Constructor

        public SingleSynchroConfirmationPopup()
        {
            SynchroParametersVM = new SynchronizationParametersViewModel();
            CancelCommand = new MutexAsyncCommand(async () => await FinalizeProcessAsync(false));
            ConfirmCommand = new MutexAsyncCommand(async () => await FinalizeProcessAsync(true));
            InitializeComponent();
        }

        #endregion

        #region Methods

        private async Task FinalizeProcessAsync(bool confirmationResult)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
            // TrySetResult ignores a second completion, so a repeated tap cannot throw. The null
            // check makes a close before any launch do nothing.
            _tcs?.TrySetResult((confirmationResult, SynchroParametersVM.Parameters));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press.
            return true;
        }

        #endregion

        #region Public methods

        public async Task<(bool, SynchronizationParameters)> LaunchConfirmationProcessAsync()
        {
            await DisplayPopupService.Instance.ShowPopupAsync(this);
            _tcs = new TaskCompletionSource<(bool, SynchronizationParameters)>();
            return await _tcs.Task;
        }

        #endregion

    }
}
