/*
 * Shows a popup for picking an audit form type and hands the choice to an awaiting caller.
 * WaitForChoice creates the completion source. Tapping an item completes it with that item's Type,
 * while the close command or back button completes it with null. Each path closes the popup before
 * completing.
 */
using System;
using System.Threading.Tasks;
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements.Copy
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuditElementTypeSelector : TemplatedPopupPage
	{

		/// <summary>
		/// Null until WaitForChoice runs, so an earlier tap closes the popup without reporting
		/// anything.
		/// </summary>
		TaskCompletionSource<AuditFormType?> _tcsSelection;
		public Command<object> ElementTappedCommand { get; set; }
		public AuditElementTypeSelector(AuditElementTypeSelectorViewModel vm)
		{

			BindingContext = vm;
			CloseCommand = new Command(async () => await Close());
			ElementTappedCommand = new Command<object>(async res => await SelectElement(res));
			InitializeComponent();
		}

		async Task SelectElement(object res)
		{
			if (res is AuditElementTypeItemViewModel itemVM)
			{
				await DisplayPopupService.Instance.ClosePopupAsync(this);

                _tcsSelection?.TrySetResult(itemVM.Type);
			}
		}

		async Task Close()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);

            _tcsSelection?.TrySetResult(null);
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true stops the default back navigation; Close dismisses the popup instead.
			Task a = Close();

			return true;
		}

		public async Task<AuditFormType?> WaitForChoice()
		{
			// Each call replaces the source, so only the latest caller receives the result.
			_tcsSelection = new TaskCompletionSource<AuditFormType?>();

			AuditFormType? choice = await _tcsSelection.Task;

			return choice;
		}
	}
}
