/*
 * Shows a popup listing each DocumentationChoice value that passes CanAccessDocumentation, and
 * hands the user's pick to a caller awaiting WaitForChoice. Choosing closes the popup through
 * DisplayPopupService and then completes the pending task with the choice. Close, back button and
 * background tap complete it with null. The task source exists only once WaitForChoice runs, so
 * results set before that call are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Settings.Documentation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentationChoicesPopup : TemplatedPopupPage
	{
        /// <summary>
        /// Stays null until WaitForChoice runs. TrySetResult lets a second completion pass silently
        /// instead of throwing.
        /// </summary>
        private TaskCompletionSource<DocumentationChoice?> _tcsSelection;
        public List<DocumentationChoiceViewModel> DocumentationChoices { get; set; }
		public MutexAsyncCommand<DocumentationChoice> ChooseCommand { get; set; }

		public DocumentationChoicesPopup()
		{
            // Each item gets its own Command wrapping ChooseAsync, separate from ChooseCommand.
            DocumentationChoices = new List<DocumentationChoiceViewModel>(
                ((DocumentationChoice[])Enum.GetValues(typeof(DocumentationChoice))).Where(c => c.CanAccessDocumentation())
                .Select(c => new DocumentationChoiceViewModel(c, new Command<DocumentationChoice>(async (DocumentationChoice ch) => await ChooseAsync(ch)), true))
            );
            ChooseCommand = new MutexAsyncCommand<DocumentationChoice>(ChooseAsync);
            CloseCommand = new Command(async () => await CancelChoiceAsync());
            InitializeComponent ();
		}


        private async Task ChooseAsync(DocumentationChoice choice)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
            _tcsSelection?.TrySetResult(choice);
        }

        private async Task CancelChoiceAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
            _tcsSelection?.TrySetResult(null);
        }

        protected override bool OnBackgroundClicked()
        {
            // Unlike CancelChoiceAsync, this does not call ClosePopupAsync itself.
            _tcsSelection?.TrySetResult(null);
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press. The cancel task runs without being awaited.
            _ = CancelChoiceAsync();
            return true;
        }

        public async Task<DocumentationChoice?> WaitForChoice()
        {
            // Each call replaces the source, so this class never completes an earlier caller's
            // task.
            _tcsSelection = new TaskCompletionSource<DocumentationChoice?>();
            return await _tcsSelection.Task;
        }
    }
}
