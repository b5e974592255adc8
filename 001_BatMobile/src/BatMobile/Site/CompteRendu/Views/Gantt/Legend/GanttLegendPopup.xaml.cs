/*
 * Code-behind for a Gantt legend popup, exposing a command that closes it through the shared popup
 * service.
 */
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Gantt.Legend
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GanttLegendPopup
	{
		public MutexAsyncCommand ClosePopupCommand { get; private set; }

		public GanttLegendPopup()
		{
			// Close popup command
			ClosePopupCommand = new MutexAsyncCommand(ClosePopupAsync);
	    
			// The command is assigned before InitializeComponent, so XAML bindings resolved during
			// initialization find it set.
			InitializeComponent();
		}

		private async Task ClosePopupAsync()
		{
			await Services.DisplayPopupService.Instance.ClosePopupAsync(this);
		}
	}
}
