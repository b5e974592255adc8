/*
 * Base tile for a plan part in the plan picker. The title is the part's label, the description is
 * empty and the photo is the part's attached photo. Opening the tile runs a MutexAsyncCommand that
 * asks the picker view model to load the section for this part.
 */
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Controls.Tile;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Plan;
using BatMobile.Skeleton.Model;
using System;
using SolbeRia.Annotations;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Plan.PlanPicker.Tiles
{
    public abstract class PlanPickerTileViewModelBase : PhotoTileViewModelBase
    {
        # region Fields

        protected PartBaseModel _part;

        protected PlanPickerViewModel _pickerVM;

        # endregion

        # region Properties

        public override string Title
        {
            get { return _part.Label; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        # endregion

        # region Constructor

        public PlanPickerTileViewModelBase(PartBaseModel part, PlanPickerViewModel pickerVM) : base(part)
        {
            _part = part;
            _pickerVM = pickerVM;

            OpenCommand = new MutexAsyncCommand(OpenAsync);
        }

        # endregion

        protected override PieceJointe GetPieceJointe()
        {
            // A null part yields no photo rather than an exception.
            return _part?.Photo;
        }

        # region Methods

        protected virtual async Task OpenAsync()
        {
            await _pickerVM.LoadSectionAsync(_part, false);
        }

        # endregion
    }
}
