/*
 * Popup that edits a plan scale value through its view model, focusing the value entry with the
 * caret placed after the pre-filled text when shown.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.Mesure
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanScaleValueEditorPopup : PopupPageBase
    {
        public PlanScaleValueEditorPopup(PlanScaleValueEditorViewModel vm)
        {
            BindingContext = vm;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            valueEntry.Focus();
            valueEntry.CursorPosition = valueEntry.Text.Length;
        }
    }
}
