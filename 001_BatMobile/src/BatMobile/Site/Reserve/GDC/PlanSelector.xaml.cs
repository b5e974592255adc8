/*
 * Popup page bound to a caller-supplied PlanSelectorViewModel; closing it cancels the plan
 * selection on that model.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.GDC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanSelector : CustomPopupPage
    {
        public PlanSelector(PlanSelectorViewModel vm)
        {
            BindingContext = vm;

            InitializeComponent();
        }

        protected override bool Close()
        {
            // If the binding context is not a PlanSelectorViewModel, nothing is cancelled, yet
            // Close still returns true.
            var vm = BindingContext as PlanSelectorViewModel;
            vm?.CancelPlanSelection();

            return true;
        }

    }
}
