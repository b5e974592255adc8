/*
 * Plan picker tile for a plan part: opening it hands the plan's id to the picker, which completes
 * the pending selection and lets the popup close.
 */
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan.PlanPicker;

namespace BatMobile.Site.Plan.PlanPicker.Tiles
{
    public class PlanPickerPlanTileViewModel : PlanPickerTileViewModelBase
    {
        public override string DefaultPhoto => "v_plan.png";

        public PlanPickerPlanTileViewModel(PlanModel plan, PlanPickerViewModel pickerVM)
            : base(plan, pickerVM)
        {
        }

        protected override async Task OpenAsync()
        {
            _pickerVM.SetSelectedPlan(_part.Id);
        }
    }
}
