/*
 * Drives company and lot selection for one reserve, keeping the current choices on ReserveVM
 * rather than in fields of its own. After construction, InitSpecific fills the base lists, stores
 * the suggestions, and loads the supervisor flag and advanced assignations from the model's root.
 * SetEntreprise and SetLot pass those two values to the model when a choice changes. Picking a lot
 * rebuilds ListeReservesType with that lot's suggested types, then its group's expected types,
 * with temporary suggestions placed on top.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Suggestions;
using BatMobile.Skeleton;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.Site.Models;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Skeleton.Users;
using BatMobile.Site.ViewModels;
using SolbeRia.PCL.SDK;

namespace BatMobile.Site.Reserve.Base
{
	public class ListEntreprisesLotsReserveViewModel : ListEntreprisesLotsViewModel, IAcceptTemporarySuggestions
    {
        public ReserveViewModelBase ReserveVM { get; set; }

        public ChantierSuggestions Suggestions { get; set; }
        public ObservableCollectionExtended<SimpleEmphasizableItem> ListeReservesType { get; set; }

        private IEnumerable<string> _suggestions;
        protected bool _isCurrentUserSupervisor;
        protected AdvancedAssignations _advancedAssignations;

        /// <summary>
        /// The getter looks up ReserveVM.Entreprise in the base list on each read. The setter acts
        /// only when the model differs, and stores whatever model SetEntreprise returns, which can
        /// be null.
        /// </summary>
        public override EntrepriseViewModel CurrentEntreprise
        {
            get => GetEntInListEnts(ReserveVM.Entreprise);
            set
            {
                if (ReserveVM.Entreprise != value?.Model)
                {
                    ReserveVM.Entreprise = SetEntreprise(value)?.Model;
                    OnPropertyChanged(nameof(CurrentEntreprise));
                    RaiseEntrepriseChanged();
                }
            }
        }
        public override LotChantierViewModel CurrentLot
        {
            // The getter reads the model's Tache, while the setter assigns through ReserveVM.Tache
            // with the model returned by SetLot.
            get => GetLotInListLots(ReserveVM.Model.Tache);
            set
            {
                if (ReserveVM.Model.Tache != value?.Model)
                {
                    ReserveVM.Tache = SetLot(value)?.Model;
                    OnPropertyChanged(nameof(CurrentLot));
                    RaiseLotChanged();
                }
            }
        }

        public ListEntreprisesLotsReserveViewModel(ReserveViewModelBase vm, bool valuesCanBeNull = true) 
            : base(valuesCanBeNull)
        {
            ReserveVM = vm;
            ListeReservesType = new ObservableCollectionExtended<SimpleEmphasizableItem>();
        }

        /// <summary>
        /// When the base lookup returns the _nullLot placeholder, a temporary lot is built from the
        /// stored lot name if LotId is set, or else from the role name if RoleId is set. This lets
        /// a reserve whose lot is absent from the list still show a label.
        /// </summary>
        protected override LotChantierViewModel GetLotInListLots(ITacheChantier tache)
        {
            var lotVM = base.GetLotInListLots(tache);
            if (lotVM == _nullLot)
            {
                if (!string.IsNullOrEmpty(ReserveVM.Model.LotId))
                { return LotChantierViewModel.GetTemporaryLotViewModelBasedOn(ReserveVM.Model.LotName); }
                else if (!string.IsNullOrEmpty(ReserveVM.Model.RoleId))
                { return LotChantierViewModel.GetTemporaryLotViewModelBasedOn(ReserveVM.Model.RoleName); }
            }
            return lotVM;
        }

        /// <summary>
        /// Until this completes, _isCurrentUserSupervisor is false and _advancedAssignations is
        /// null, and SetEntreprise and SetLot forward exactly those values.
        /// </summary>
        public async Task InitSpecific(
            IEnumerable<AssignationViewModel> assignations, 
            IEnumerable<LotChantierViewModel> taches,
            ChantierSuggestions suggestions)
        {
            await Init(assignations, taches);
            this.Suggestions = suggestions;
            var root = await ReserveVM.Model.GetRootAsync();
            _isCurrentUserSupervisor = await ApplicationServices.Session.CurrentUser.IsSupervisor(root);
            _advancedAssignations = await root.GetAdvancedAssignationsAsync();
        }

        public override EntrepriseViewModel SetEntreprise(EntrepriseViewModel entreprise, bool updateLot = true)
        {
            // The model is notified only when an existing company is replaced by a different one,
            // including null. A first assignment from null does not trigger it.
            if (CurrentEntreprise != null && !CurrentEntreprise.Equals(entreprise))
            {
                ReserveVM.Model.OnTacheEntrepriseChanged(_isCurrentUserSupervisor, _advancedAssignations);
            }
            return base.SetEntreprise(entreprise, updateLot);
        }
        public override LotChantierViewModel SetLot(LotChantierViewModel lotVM, bool updateEntreprise = true)
        {
            // The model is notified on the same rule as SetEntreprise, but for the lot.
            if (CurrentLot != null && !CurrentLot.Equals(lotVM))
            {
                ReserveVM.Model.OnTacheEntrepriseChanged(_isCurrentUserSupervisor, _advancedAssignations);
            }
            var lot = base.SetLot(lotVM, updateEntreprise);
            // With no lot selected, the type list is emptied and temporary suggestions are not
            // re-added.
            if (lot == null)
            {
                ListeReservesType.Clear();
                return null;
            }
            else
            {
                ListeReservesType.Clear();
                var suggestionsType = new List<SimpleEmphasizableItem>();

                if (Suggestions != null)
                {
                    // Suggestions are keyed by the lot model's Id, and each one is flagged as
                    // emphasized.
                    if (Suggestions.ReserveTypeSuggestions.ContainsKey(lotVM.Model.Id))
                    {
                        foreach (var item in Suggestions.ReserveTypeSuggestions[lotVM.Model.Id])
                        {
                            suggestionsType.Add(new SimpleEmphasizableItem(item, true));
                        }
                    }
                }

                //Insertion des types attendus
                var rtg = lotVM.Model.ReserveTypeGroup;
                if (rtg?.ListReservesType != null)
                {
                    // Expected types are not emphasized and come after the suggestions, sorted by
                    // name. For example, suggestion "Fissure" with group types "Peinture" and
                    // "Enduit" gives Fissure (emphasized), Enduit, Peinture.
                    foreach (var item in rtg.ListReservesType.Select(rtype => rtype.Nom).OrderBy(s => s))
                    {
                        suggestionsType.Add(new SimpleEmphasizableItem(item));
                    }
                }

                ListeReservesType.AddRange(suggestionsType);

                _autoUpdate = false;
                // Clear removed any earlier temporary entries, so they are inserted again on top
                // of the rebuilt list.
                AddTemporarySuggestions(_suggestions);

                return lot;
            }
        }

        /// <summary>
        /// Entries inserted by an earlier call stay in the list until the next SetLot clears it.
        /// </summary>
        public void SetTemporarySuggestions(IEnumerable<string> suggestions)
        {
            _suggestions = suggestions;
            AddTemporarySuggestions(_suggestions);
        }

        public void AddTemporarySuggestions(IEnumerable<string> values)
        {
            if(_suggestions != null)
            {
                // The method reads _suggestions, not values. It snapshots with ToList before
                // changing the list. Reversing and then inserting each item at index 0 keeps the
                // original order at the top: ["A","B","A",""] becomes A, B, which end up first as
                // A then B.
                foreach(var item in _suggestions.Distinct().Where(s => !string.IsNullOrEmpty(s)).Reverse().ToList())
                {
                    ListeReservesType.Insert(0, new SimpleEmphasizableItem(item, true));
                }
            }
        }
    }
}
