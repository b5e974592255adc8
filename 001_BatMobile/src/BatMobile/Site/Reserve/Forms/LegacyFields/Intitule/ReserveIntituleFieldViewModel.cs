/*
 * View model for the reserve title field that keeps its list of suggested titles in step with the
 * reserve-type list of a shared ListEntreprisesLotsReserveViewModel. The constructor subscribes
 * through a weak event handler and copies any types already present. Later additions to that
 * collection are appended, and a reset clears the suggestions. The Intitule property reads and
 * writes the title directly on the reserve model. Unload must be called to detach the subscription
 * when the view goes away.
 */
using BatMobile.SDK.Controls;
using BatMobile.Site.Reserve.Base;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Intitule
{
    public class ReserveIntituleFieldViewModel : IntituleFieldViewModel
    {
        /// <summary>
        /// This is null when the bound item is not a ReserveModelBase. The Intitule accessors below
        /// dereference it without a check, so the item must be a reserve.
        /// </summary>
        protected ReserveModelBase Reserve => _item as ReserveModelBase;

        protected ListEntreprisesLotsReserveViewModel _listELRVM;
        public ListEntreprisesLotsReserveViewModel ListELRVM
        {
            get
            {
                return _listELRVM;
            }
            set
            {
                _listELRVM = value;
                OnPropertyChanged(nameof(ListELRVM));
            }
        }

        /// <summary>
        /// Kept as a field so Unload can remove the same delegate that was subscribed.
        /// </summary>
        protected WeakEventHandler<NotifyCollectionChangedEventArgs> _reservesTypeCollectionChangedHandler;

        public override string Intitule
        {
            // A reserve without a title shows as an empty string rather than null.
            get => Reserve.Intitule ?? string.Empty;
            set
            {
                Reserve.Intitule = value;
                OnPropertyChanged(nameof(Intitule));
            }
        }

        public ReserveIntituleFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve, ListEntreprisesLotsReserveViewModel listELRVM) : base(field, site, reserve)
        {
            this.ListELRVM = listELRVM;
            if (ListELRVM != null)
            {
                _reservesTypeCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ReservesTypeCollectionChanged);
                ListELRVM.ListeReservesType.CollectionChanged += _reservesTypeCollectionChangedHandler.Handler;

                // Items already in the collection raised no event before the subscription, so they
                // are copied here once.
                if (ListELRVM.ListeReservesType.Any())
                    UpdateListIntitules(ListELRVM.ListeReservesType);
            }
        }

        private void ReservesTypeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no NewItems, so the suggestions are cleared here. Other actions only
            // append their new items, and removed or replaced old items stay in ListIntitules.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                ListIntitules.Clear();
            if (e.NewItems != null && e.NewItems.Count > 0)
                UpdateListIntitules(e.NewItems.Cast<SimpleEmphasizableItem>());
        }

        protected override IntituleValueHelper GetValueHelper() => new ReserveIntituleValueHelper(_field);

        protected void UpdateListIntitules(IEnumerable<SimpleEmphasizableItem> items)
        {
            // The null-conditional skips the update when ListIntitules has not been created.
            ListIntitules?.AddRange(items);
        }

        public void Unload()
        {
            // Nothing was subscribed when no list view model was given, so there is nothing to
            // detach.
            if (ListELRVM == null || _reservesTypeCollectionChangedHandler == null)
                return;
            ListELRVM.ListeReservesType.CollectionChanged -= _reservesTypeCollectionChangedHandler.Handler;
        }
    }
}
