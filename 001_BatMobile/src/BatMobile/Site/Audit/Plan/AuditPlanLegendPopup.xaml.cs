/*
 * Displays the audit plan legend as a popup, optionally with the GDC section, by having the static
 * launcher build the page and pass it to the shared popup service, which the close button later
 * asks to close that same instance.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Plan
{
    using System;
    using System.Threading.Tasks;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPlanLegendPopup : TemplatedPopupPage
    {
        public bool GdcLegendVisible { get; set; }

        private AuditPlanLegendPopup(bool showGdcInfos)
        {
            this.BindingContext = this;
            // The property raises no change notification, so it is set before InitializeComponent
            // creates the XAML bindings that read it.
            this.GdcLegendVisible = showGdcInfos;
            this.InitializeComponent();
        }

        private async void CloseButton_Tapped(object sender, EventArgs e)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        public static async Task LaunchNewPopupAsync(bool showGdcInfos = false)
        {
            await DisplayPopupService.Instance.ShowPopupAsync(new AuditPlanLegendPopup(showGdcInfos));
        }
    }
}
