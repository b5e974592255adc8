/*
 * Shows the plan legend as a popup through the shared popup service; the static launcher creates
 * it with the optional-section flag, and its close button closes it through the same service.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.Plan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanLegendPopup : TemplatedPopupPage
	{
		public bool GdcLegendVisible { get; set; }

		/// <summary>
		/// Private, so the popup is created only through LaunchNewPopupAsync.
		/// </summary>
		private PlanLegendPopup(bool showGdcInfos)
		{
			BindingContext = this;
			// The auto-property raises no change notification, so it is set before
			// InitializeComponent creates the bindings that read it.
			GdcLegendVisible = showGdcInfos;

			InitializeComponent();
		}

		async void CloseButton_Tapped(object sender, EventArgs e)
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
		}

		public static async Task LaunchNewPopupAsync(bool showGdcInfos = false)
		{
			await DisplayPopupService.Instance.ShowPopupAsync(new PlanLegendPopup(showGdcInfos));
		}
	}
}
