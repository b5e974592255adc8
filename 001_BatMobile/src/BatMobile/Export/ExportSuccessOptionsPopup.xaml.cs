/*
 * A popup lets the user tick any number of export-success options and returns their combined flag
 * value to an awaiting caller. The caller awaits WaitForOptionsAsync, which creates the completion
 * source. Validate, cancel, back button and background tap each complete it, and every path except
 * validate yields None.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExportSuccessOptionsPopup : TemplatedPopupPage
	{
		private TaskCompletionSource<ExportSuccessOption> _tcs;
		public ObservableCollection<ExportSuccessOptionViewModel> Options { get; set; }
		public MutexAsyncCommand ValidateCommand { get; set; }

		public ExportSuccessOptionsPopup(IEnumerable<ExportSuccessOption> options)
		{
			CloseCommand = new MutexAsyncCommand(CancelAsync);
			Options = new ObservableCollection<ExportSuccessOptionViewModel>(options.Select(o => new ExportSuccessOptionViewModel(o)));
			ValidateCommand = new MutexAsyncCommand(ValidateOptionsAsync);

			InitializeComponent();
		}

		private async Task ValidateOptionsAsync()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
			var selectedValues = Options.Where(ovm => ovm.IsSelected).ToList();
			// The selected flags are OR-combined, so ticking options worth 1 and 2 returns 3.
			// Aggregate throws on an empty sequence, so None is returned when nothing is ticked.
			_tcs?.TrySetResult(selectedValues.Any() ? selectedValues.Select(ovm => ovm.Option).Aggregate((first, second) => first | second) : ExportSuccessOption.None);
		}

		private async Task CancelAsync()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
			_tcs?.TrySetResult(ExportSuccessOption.None);
		}

		protected override bool OnBackgroundClicked()
		{
			_tcs?.TrySetResult(ExportSuccessOption.None);
			return base.OnBackgroundClicked();
		}

		protected override bool OnBackButtonPressed()
		{
			// The task is discarded because this override must return synchronously, and returning
			// true suppresses the default back navigation.
			_ = CancelAsync();
			return true;
		}

		public async Task<ExportSuccessOption> WaitForOptionsAsync()
		{
			// A fresh source is made for each wait. A close path that runs before this call finds
			// _tcs null, and its result is dropped.
			_tcs = new TaskCompletionSource<ExportSuccessOption>();
			return await _tcs.Task;
		}

	}
}
