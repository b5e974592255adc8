/*
 * Popup page that shows a reserve view model's data and closes itself through a bindable command.
 */
using BatMobile.SDK.Controls;
using BatMobile.Site.Reserve.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Copy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesCacheInfos : PopupPageBase
    {
        public Command CloseCommand { get; set; }
        public ReservesCacheInfos(ReserveViewModelBase reserveVM)
        {
            this.BindingContext = reserveVM;
            // Created before InitializeComponent so the command already exists when the XAML is
            // loaded.
            CloseCommand = new Command(async () => await Close());
            InitializeComponent();
        }

        async Task Close()
        {
            // Passes this page instance to the shared popup service to close it.
            await Services.DisplayPopupService.Instance.ClosePopupAsync(this);
        }
    }
}
