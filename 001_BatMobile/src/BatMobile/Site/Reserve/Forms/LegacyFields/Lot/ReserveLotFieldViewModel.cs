/*
 * Binds a lot field to a reserve. The selected lot is read from and written to the shared list
 * view model, while the displayed name comes from the reserve itself.
 */
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    public class ReserveLotFieldViewModel : LotFieldViewModel
    {
        protected ReserveModelBase Reserve => _item as ReserveModelBase;
        public override LotChantierViewModel Lot
        {
            get => _listELVM.CurrentLot;
            set
            {
                // Both properties are raised because a change of lot can also change the displayed
                // name.
                _listELVM.CurrentLot = value;
                OnPropertyChanged(nameof(Lot));
                OnPropertyChanged(nameof(LotName));
            }
        }
        /// <summary>
        /// Falls back to the stored name when the reserve has no resolved lot; the field's item
        /// must be a ReserveModelBase.
        /// </summary>
        public override string LotName => Reserve.Lot?.Label ?? Reserve.LotName;

        public ReserveLotFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve, ListEntreprisesLotsReserveViewModel listELRVM) : base(field, site, reserve, listELRVM)
        {
        }
        /// <summary>
        /// Refreshes both bound properties whenever the lot changes.
        /// </summary>
        protected override void OnLotChanged()
        {
            OnPropertyChanged(nameof(Lot));
            OnPropertyChanged(nameof(LotName));
        }
    }
}
