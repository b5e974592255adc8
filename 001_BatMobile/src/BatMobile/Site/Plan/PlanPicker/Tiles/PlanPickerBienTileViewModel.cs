/*
 * Plan picker tile for a bien part, differing from the base tile only by showing the bien image by
 * default.
 */
namespace BatMobile.Site.Plan.PlanPicker.Tiles
{
    using Decoupage.Model;
    using Wording;

    public class PlanPickerBienTileViewModel : PlanPickerTileViewModelBase
    {
        public override string DefaultPhoto => Images.bienImage;

        public PlanPickerBienTileViewModel(BienModel bien, PlanPickerViewModel pickerVM)
            : base(bien, pickerVM)
        {
        }
    }
}
