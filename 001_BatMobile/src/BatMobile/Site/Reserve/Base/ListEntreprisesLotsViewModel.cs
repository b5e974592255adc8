/*
 * Keeps two linked pick lists for a site form, one of companies and one of lots and roles, and
 * narrows each by the assignations passed to Init. Init must run first: it stores the assignations
 * and tasks, resolves each assignation's company concurrently and fills the lot list.
 * InitializeCurrentValues then fills the company list. Setting CurrentLot rebuilds the company
 * list from the companies assigned to that lot and may pick the only one. Setting
 * CurrentEntreprise may pick that company's only lot. The _autoUpdate flag stops these two setters
 * from driving each other back and forth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.ViewModels;
using BatMobile.Site.Models;
using BatMobile.Site.Assignation;
using System;
using BatMobile.Skeleton.Utils;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Site.Reserve.Base
{
    /// <summary>
    /// Viewmodel où il y a les listes d'entreprises et de lots
    /// </summary>
    public class ListEntreprisesLotsViewModel : ObservableObject
    {
        /// <summary>
        /// Set just before SetEntreprise assigns a lot by itself, so the SetLot call that follows
        /// skips auto-picking a company for that lot; SetLot clears it again once a real lot is
        /// set.
        /// </summary>
        protected bool _autoUpdate;
        protected IEnumerable<AssignationViewModel> _assignations;
        protected IEnumerable<LotChantierViewModel> _taches;
        /// <summary>
        /// Built by Init with one view model per assignation, so it may hold several entries for
        /// the same company Id; GetEntInListEnts returns the first match.
        /// </summary>
        protected IEnumerable<EntrepriseViewModel> _entreprises;
        protected EntrepriseViewModel _currentEntreprise;
        protected LotChantierViewModel _currentLot;

        public event EventHandler LotChanged;
        public event EventHandler EntrepriseChanged;

        public ObservableCollectionExtended<EntrepriseViewModel> ListeEntreprises { get; set; }

        public ObservableCollectionExtended<LotChantierViewModel> ListeLots { get; set; }

        /// <summary>
        /// Sentinel entries standing for "no selection"; they wrap a null model and are compared by
        /// reference throughout.
        /// </summary>
        protected readonly EntrepriseViewModel _nullEntreprise = new EntrepriseViewModel(null);
        protected readonly LotChantierViewModel _nullLot = new LotChantierViewModel(null);

        public ListEntreprisesLotsViewModel(bool valuesCanBeNull = true)
        {
            ListeEntreprises = new ObservableCollectionExtended<EntrepriseViewModel>();
            ListeLots = new ObservableCollectionExtended<LotChantierViewModel>();

            // With the default true, each list starts with its sentinel as first item; SetLot
            // re-adds the company sentinel on every call regardless of this flag.
            if (valuesCanBeNull)
            {
                ListeEntreprises.Add(_nullEntreprise);
                ListeLots.Add(_nullLot);
            }
        }

        /// <summary>
        /// Retourne la liste des entreprises où l'entreprise null a été exclue
        /// </summary> 
        private IEnumerable<EntrepriseViewModel> GetNonNullEntreprises()
        {
            // Except drops the sentinel and also yields each remaining item only once.
            return ListeEntreprises?.Except(_nullEntreprise.AsEnumerable());
        }
        protected void RaiseEntrepriseChanged()
        {
            EntrepriseChanged?.Invoke(this, EventArgs.Empty);
        }
        protected void RaiseLotChanged()
        {
            LotChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Récupère le lot viewmodel correspondant au model<para/>
        /// Le crée si il n'existe pas
        /// </summary>
        protected virtual LotChantierViewModel GetLotInListLots(ITacheChantier tache)
        {
            if (tache != null)
            {
                // Searches the tasks given to Init, not ListeLots, so Init must have run first; a
                // task with no matching Id gets a fresh view model that no list holds.
                foreach (LotChantierViewModel lotvm in _taches)
                    if (lotvm.Model?.Id == tache.Id)
                        return lotvm;
                return new LotChantierViewModel(tache);
            }
            return _nullLot;
        }

        /// <summary>
        /// Récupère l'entreprise viewmodel correspondant au model<para/>
        /// Le crée si il n'existe pas
        /// </summary>
        protected EntrepriseViewModel GetEntInListEnts(EntrepriseModel ent)
        {
            if (ent != null)
            {
                // Matches by model Id against the view models built in Init; an unmatched company
                // gets a new view model, which is not the same reference as any list entry.
                foreach (EntrepriseViewModel entvm in _entreprises)
                    if (entvm.Model?.Id == ent.Id)
                        return entvm;
                return new EntrepriseViewModel(ent);
            }
            return _nullEntreprise;
        }
        /// <summary>
        /// Initialisation des liste d'entreprise et de lots<para/>
        /// Modifie les entreprises et tâches du viewmodel
        /// </summary>
        public virtual async Task Init(IEnumerable<AssignationViewModel> assignations, IEnumerable<LotChantierViewModel> taches)
        {
            _assignations = assignations;
            _taches = taches;
            // Resolves every assignation's company at once; the array keeps assignation order and
            // may repeat the same company.
            EntrepriseModel[] entreprises = await Task.WhenAll(_assignations.Select((assign) => assign.Model.GetEntrepriseAsync()));
            _entreprises = new List<EntrepriseViewModel>(entreprises
                                                    .Select((ent) => new EntrepriseViewModel(ent)));

            // Lots come before roles; each group sorts by Num after StringToDouble, then by Nom,
            // and tasks whose model is neither type are left out.
            IOrderedEnumerable<LotChantierViewModel> lots = _taches.Where(t => t.Model is LotChantierModel)
                                                        .OrderBy(lot => lot.Model.Num.StringToDouble())
                                                        .ThenBy(lot => lot.Model.Nom);
            IOrderedEnumerable<LotChantierViewModel> roles = _taches.Where(t => t.Model is RoleChantierModel)
                                                        .OrderBy(role => role.Model.Num.StringToDouble())
                                                        .ThenBy(role => role.Model.Nom);

            // Appends to ListeLots without clearing it, so calling Init again adds the lots a
            // second time.
            foreach (LotChantierViewModel tache in lots.Concat(roles))
                ListeLots.Add(tache);
        }
        /// <summary>
        /// Notifies bindings and listeners of both current values without passing them through
        /// SetEntreprise or SetLot.
        /// </summary>
        public void OnCurrentPropertiesChanged()
        {
            OnPropertyChanged(nameof(CurrentEntreprise));
            OnPropertyChanged(nameof(CurrentLot));
            RaiseLotChanged();
            RaiseEntrepriseChanged();
        }
        /// <summary>
        /// Initialisation de la liste des entreprises si la tâche n'est pas rentrée
        /// </summary>
        public virtual async Task InitializeCurrentValues()
        {
            // With no lot chosen, offers every company reached through an assignation; companies
            // are fetched one after another, nulls skipped, repeats removed by Id, then appended
            // sorted by Nom with a missing name sorting as empty.
            if (CurrentLot == null)
            {
                var entreprises = new List<EntrepriseViewModel>();
                foreach (AssignationViewModel assign in _assignations)
                {
                    EntrepriseModel assignEnt = await assign.Model.GetEntrepriseAsync();

                    if (assignEnt != null && !entreprises.Any(entvm => entvm.Model.Id == assignEnt?.Id))
                    {
                        entreprises.Add(GetEntInListEnts(assignEnt));
                    }
                }
                ListeEntreprises.AddRange(entreprises.OrderBy(evm => evm?.Nom ?? string.Empty));
            }
            else
            {
                // With a lot already set, rebuilds the company list for it but keeps the current
                // company; the returned lot is discarded.
                SetLot(CurrentLot, updateEntreprise: false);
            }
        }
        public EntrepriseViewModel GetDefaultEntreprise()
        {
            return _nullEntreprise;
        }
        public virtual EntrepriseViewModel CurrentEntreprise
        {
            get => _currentEntreprise;
            set
            {
                // Compares the models, not the view models, so another view model for the same
                // model is no change; setting null while the field is null is ignored, leaving it
                // null rather than the sentinel.
                if (_currentEntreprise?.Model != value?.Model)
                {
                    // SetEntreprise runs first and may itself set CurrentLot, which rebuilds
                    // ListeEntreprises, before this field is stored.
                    _currentEntreprise = SetEntreprise(value);
                    OnPropertyChanged(nameof(CurrentEntreprise));
                    RaiseEntrepriseChanged();
                }
            }
        }
        /// <summary>
        /// Set l'entreprise actuelle
        /// </summary>
        public virtual EntrepriseViewModel SetEntreprise(EntrepriseViewModel entreprise, bool updateLot = true)
        {
            // Only a company present in ListeEntreprises, matched by Id, can drive the lot; any
            // other company is returned as given, and null or the sentinel become the sentinel.
            if (entreprise != null && 
                entreprise != _nullEntreprise &&
                ListeEntreprises.Any((vm) => vm != _nullEntreprise && vm.Model.Id == entreprise.Model.Id))
            {
                // Distinct tasks this company is assigned to; for example two assignations on lot
                // L1 and none elsewhere give one task, which selects L1.
                List<ITacheChantier> tachesEntreprise = _assignations.Where((assignVM) => assignVM.Entreprise != null &&
                                                       assignVM.Entreprise.Equals(entreprise.Model) &&
                                                       assignVM.Tache != null)
                                                  .Select((assignVM) => assignVM.Tache)
                                                  .Distinct()
                                                  .ToList();
                //On met la tâche à jour si l'entreprise n'est assignée qu'à un seul lot
                if (updateLot)
                {
                    if (tachesEntreprise.Count() == 1)
                    {
                        ITacheChantier tache = tachesEntreprise.First();

                        // The flag must be set before CurrentLot so the resulting SetLot does not
                        // auto-pick a company while this one is being applied.
                        _autoUpdate = true;
                        CurrentLot = GetLotInListLots(tache);
                    }
                }
                return entreprise;
            }
            else if (entreprise != null && entreprise != _nullEntreprise)
                return entreprise;
            return _nullEntreprise;
        }
        public virtual LotChantierViewModel CurrentLot
        {
            get => _currentLot;
            set
            {
                // SetLot returns null for null or the sentinel, so the field holds null, not
                // _nullLot, when no lot is chosen.
                if (_currentLot?.Model != value?.Model)
                {
                    _currentLot = SetLot(value);
                    OnPropertyChanged(nameof(CurrentLot));
                    RaiseLotChanged();
                }
            }
        }
        /// <summary>
        /// Set la tâche actuelle
        /// </summary>
        public virtual LotChantierViewModel SetLot(LotChantierViewModel lotVM, bool updateEntreprise = true)
        {
            // Every call rebuilds the company list from scratch with the sentinel first.
            ListeEntreprises.Clear();
            ListeEntreprises.Add(_nullEntreprise);
            if (lotVM == null || lotVM == _nullLot || lotVM.Model == null)
            {
                var linkedEnterprises = new List<EntrepriseViewModel>();
                foreach (AssignationViewModel assignVM in _assignations)
                {
                    // No lot: every company linked to any assignation, deduplicated by Id.
                    if (assignVM?.Entreprise != null && !linkedEnterprises.Any((ent) => ent.Model.Id == assignVM.Entreprise?.Id))
                    {
                        linkedEnterprises.Add(GetEntInListEnts(assignVM.Entreprise));
                    }
                }
                ListeEntreprises.AddRange(linkedEnterprises.OrderBy((evm) => evm?.Nom ?? string.Empty));
                return null;
            }
            else
            {
                var entreprises = new List<EntrepriseViewModel>();
                foreach (AssignationViewModel assignVM in _assignations)
                {
                    // Keeps companies whose assignation task Id equals the lot's model Id,
                    // deduplicated by Id.
                    if (assignVM?.Tache?.Id.Equals(lotVM.Model.Id) == true &&
                        assignVM.Entreprise != null &&
                        !entreprises.Any(evm => evm.Model.Id == assignVM.Entreprise.Id))
                    {
                        entreprises.Add(GetEntInListEnts(assignVM.Entreprise));
                    }
                }
                ListeEntreprises.AddRange(entreprises.OrderBy(evm => evm?.Nom ?? string.Empty));

                //Mise à jour automatique de l'entreprise si il n'y a qu'une entreprise correspondant au lot
                if (updateEntreprise && CurrentLot != lotVM)
                {
                    // A count of 2 means the sentinel plus exactly one company: [none, A] selects
                    // A, while with [none, A, B] the current company is kept only if still listed,
                    // otherwise reset to the sentinel.
                    if (!_autoUpdate && ListeEntreprises.Count == 2)
                    {
                        CurrentEntreprise = GetNonNullEntreprises().First();
                    }
                    else if (CurrentEntreprise == null || !GetNonNullEntreprises().Any((vm) => vm.Model.Id == CurrentEntreprise.Model?.Id))
                    {
                        CurrentEntreprise = _nullEntreprise;
                    }
                }

                // Clears the flag set by SetEntreprise so the next lot change can auto-pick a
                // company again.
                if (lotVM != _nullLot)
                    _autoUpdate = false;
                return lotVM; 
            }
        }
    }
}
