/*
 * Plan picker tile for a zone, keeping the base tile's behaviour and adding a zone-specific
 * default image.
 */
using BatMobile.Site.Decoupage.Model;

namespace BatMobile.Site.Plan.PlanPicker.Tiles
{
    public class PlanPickerZoneTileViewModel : PlanPickerTileViewModelBase
    {
        public override string DefaultPhoto
        {
            get { return "v_zone.png"; }
        }

        public PlanPickerZoneTileViewModel(ZoneModel zone, PlanPickerViewModel pickerVM) : base(zone, pickerVM)
        {

        }
    }
}
