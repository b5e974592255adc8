/*
 * A popup editor shows a point-control comments view model and offers a close command; running the
 * command asks the shared popup service to close this same popup instance.
 */
namespace BatMobile.Site.GrillesCotation.PointsControle
{
    using System;
    using System.Threading.Tasks;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using BatMobile.Services;

    using SolbeRia.XForms.SDK.Utils;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointControleChantierEditor
    {
        public MutexAsyncCommand CloseCommand { get; set; }

        public PointControleChantierEditor(CommentsPointControleChantierViewModel commentsPointControleChantierViewModel)
        {
            // The view model is set before InitializeComponent, so the bindings built from the
            // markup already see it.
            this.BindingContext = commentsPointControleChantierViewModel;
            this.CloseCommand = new MutexAsyncCommand(this.CloseAsync);
            this.InitializeComponent();
        }

        private async Task CloseAsync()
        {
            // The popup passes itself so the service knows which open popup to close.
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }
    }
}
