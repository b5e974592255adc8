/*
 * Binds a lot-picking form field to a shared ListEntreprisesLotsViewModel and keeps the field's
 * stored TacheValue and the shared CurrentLot in step in both directions. Reading Lot resolves the
 * stored task id against ListeLots and pushes the match into CurrentLot. Setting Lot writes both.
 * A LotChanged event from the shared list copies CurrentLot back into the stored value.
 * UpdateReserveAsync copies the resolved lot's model onto a reserve.
 */
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    public class LotFieldViewModel : LegacyFieldViewModel
    {
        protected LotValueHelper _valueHelper;
        protected ListEntreprisesLotsViewModel _listELVM;

        public virtual LotChantierViewModel Lot
        {
            get
            {
                var tache = _valueHelper.GetValue(_item);

                // string.Equals on two nulls is true, so a stored value without TacheId can match
                // a lot whose Model or Id is null.
                var l = ListeLots.FirstOrDefault(e => string.Equals(e.Model?.Id, tache?.TacheId));

                // The getter has a side effect: CurrentLot is reassigned only when its id differs
                // from the found lot's id, so an already matching lot is left untouched.
                if (!string.Equals(_listELVM.CurrentLot?.Model?.Id, l?.Model?.Id))
                {
                    _listELVM.CurrentLot = l;
                }

                // With no match, including no stored value at all, a temporary lot built from the
                // stored name becomes CurrentLot. This replaces the null that may have been
                // assigned just above.
                if (l == null)
                {
                    l = LotChantierViewModel.GetTemporaryLotViewModelBasedOn(tache?.TacheNom);
                    _listELVM.CurrentLot = l;
                }

                return l;
            }
            set
            {
                // A null value is ignored, and a value that IsDifferent does not report as changed
                // raises no notifications.
                if (value?.IsDifferent(_valueHelper.GetValue(_item)) == true)
                {
                    _listELVM.CurrentLot = value;
                    _valueHelper.SetValue(_item, new TacheValue(value?.Model));

                    OnPropertyChanged(nameof(Lot));
                    OnPropertyChanged(nameof(LotName));
                }
            }
        }

        public virtual string LotName => _valueHelper.GetValue(_item)?.TacheNom;

        public ObservableCollection<LotChantierViewModel> ListeLots => _listELVM.ListeLots;

        public ListEntreprisesLotsViewModel ListELVM
        {
            get => _listELVM;
            set
            {
                _listELVM = value;
                OnPropertyChanged(nameof(ListELVM));
            }
        }

        public LotFieldViewModel(IField field, SiteModel chantier, IFormValues formValues, ListEntreprisesLotsViewModel listELVM) : base(field, chantier, formValues)
        {
            _valueHelper = new LotValueHelper(field);

            ListELVM = listELVM;

            if (ListELVM != null)
            {
                ListELVM.LotChanged += ListELVM_LotChanged;
            }
        }

        private void ListELVM_LotChanged(object sender, EventArgs e)
        {
            OnLotChanged();
        }

        protected virtual void OnLotChanged()
        {
            // The stored value is replaced only when the ids differ, but both notifications are
            // raised in every case.
            if (_valueHelper.GetValue(_item)?.TacheId != _listELVM.CurrentLot?.Model?.Id)
            {
                _valueHelper.SetValue(_item, new TacheValue(_listELVM.CurrentLot?.Model));
            }

            OnPropertyChanged(nameof(Lot));
            OnPropertyChanged(nameof(LotName));
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            // Reading Lot here can also update CurrentLot. Any other model type leaves reserve.Lot
            // as it was.
            if (this.Lot?.Model is LotChantierModel chantierModel)
            {
                reserve.Lot = chantierModel;
            }
            return Task.FromResult(true);
        }

    }
}
