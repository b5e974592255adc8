/*
 * Popup page bound to the given report view model, whose close command dismisses the page through
 * the shared popup display service.
 */
using BatMobile.Skeleton.Synchronization.Report;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Popups;

namespace BatMobile.Skeleton.Synchronization.Report
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SynchroReportPopup : TemplatedPopupPage
	{
		public SynchroReportPopup(SynchroReportViewModel viewModel)
		{
			BindingContext = viewModel;
			CloseCommand = new MutexAsyncCommand(async () =>
			{
				await Services.DisplayPopupService.Instance.ClosePopupAsync(this);
			});

			// The context and the close command are set before InitializeComponent, so bindings
			// created while the XAML loads already see them.
			InitializeComponent();
		}
	}
}
