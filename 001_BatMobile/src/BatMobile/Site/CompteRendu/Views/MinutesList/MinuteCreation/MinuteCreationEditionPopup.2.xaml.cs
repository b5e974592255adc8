using BatMobile.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SolbeRia.Forms.Core;
using SolbeRia.XForms.SDK.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.CompteRendu.Views.MinutesList.MinuteCreation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteCreationEditionPopup : TypedPopupPage<MinuteCreationEditionPopupViewModel>
    {
        public MinuteCreationEditionPopup(MinuteCreationEditionPopupViewModel viewModel)
        {
            // ViewModel and BindingContext are set before InitializeComponent so the XAML bindings
            // resolve against the view model from the start.
            ViewModel = viewModel;
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
