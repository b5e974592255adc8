/*
 * Edits a single reserve in a form. Form setters write to Model and call OnFormValuesChanged,
 * while OriginalModel is left alone until ValidateAsync copies Model into it and saves it. A set
 * of async rules about the current user, the reserve's State and its assignation and approval
 * lists decides whether reassign, approve, cancel-approval and refuse are allowed.
 * RefreshMultiLevelRightsAsync caches these results in flags that enable the matching commands.
 * LoadVMAsync must run before editing: it reads the permission flags, builds ListELRVM and the
 * list of unclosed reserves offered as previous reserve, then creates the field view models.
 * CancelAsync undoes the side effects of a new reserve, and Unload detaches the field handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Services;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Site.ViewModels;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Site.Suggestions;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Edition
{
    /// <summary>
    /// Abstract base for reserve edition screens. It adds the multi-level workflow (reassignation
    /// chain, approvals, refusal) and pending-reserve selection on top of
    /// ReserveEditionViewModelBase.
    /// </summary>
    public abstract class ReserveEditionViewModel : ReserveEditionViewModelBase
    {
        /// <summary>
        /// Pairs of the current user found in the issuer assignations, read once in LoadVMAsync.
        /// OnStateChanged uses them to decide whether moving to state 1 clears the approvals.
        /// </summary>
        private IEnumerable<TacheEntreprise> _utilisateurAssignations;
        private AppointmentsFieldViewModel _appointmentsFieldViewModel;
        /// <summary>
        /// Cached in LoadVMAsync from Session.CurrentUser.IsSupervisor for the reserve's root. Read
        /// only by OnStateChanged.
        /// </summary>
        private bool _isCurrentUserSupervisor;

        /// <summary>
        /// Placeholder entry built with a null model. LoadVMAsync puts it first in
        /// UnclosedReserves, and the State setter selects it to drop any chosen previous reserve.
        /// </summary>
        protected ReservePresentationViewModel _nullItem = new ReservePresentationViewModel(null);
        protected EtapeViewModel _nullEtape;
        protected List<EtapeViewModel> _listEtapes;
        protected ListEntreprisesLotsReserveViewModel _listELRVM;
        /// <summary>
        /// Set to true only at the very end of LoadVMAsync. Until then the Etape setter discards
        /// every assignment.
        /// </summary>
        protected bool _isNewReserve = false;
        protected bool _isLoaded = false;
        /// <summary>
        /// Suggestions handed in through SetTemporarySuggestions. LoadVMAsync passes them to
        /// ListELRVM, and LoadFieldsAsync passes them to fields implementing
        /// IAcceptTemporarySuggestions, so they must be set before loading to be used.
        /// </summary>
        protected IEnumerable<string> _tempSuggestions;
        /// <summary>
        /// Backing value for CurrentPreviousReserve. Null or _nullItem both count as no resolved
        /// previous reserve, so the getter tries to look one up again.
        /// </summary>
        public ReservePresentationViewModel _currentPreviousReserve;
        /// <summary>
        /// Cached results of the Can*Async checks below. RefreshMultiLevelRightsAsync writes them
        /// through their properties, which also refresh the matching command.
        /// </summary>
        private bool _canApprove;
        private bool _canReassign;
        private bool _canCancelReassignation;
        private bool _canCancelApproval;
        private bool _canRefuse;
        private bool _canDoMultiLevelAction;
        private bool _hasApprobationToDo;

        /// <summary>
        /// Each workflow command pairs an async action with a predicate that only reads a cached
        /// flag. The flags start false, so all five commands stay disabled until
        /// RefreshMultiLevelRightsAsync first runs.
        /// </summary>
        public ReserveEditionViewModel(ReserveModelBase model, IReserveAccessService accessService, bool isNew = false) :
            base(model, accessService)
        {
            IsNewReserve = isNew;

            UnclosedReserves = new ObservableCollectionExtended<ReservePresentationViewModel>();

            // The command parameter is cast straight to DateButoirModes, so a null or differently
            // typed parameter throws instead of changing the mode.
            ChangeDateModeCommand = new Command(mode => ChangeDateMode((DateButoirModes) mode));

            ReassignCommand = new MutexAsyncCommand(ReassignAsync, () => CanReassign);
            CancelReassignationCommand = new MutexAsyncCommand(CancelReassignationAsync, () => CanCancelReassignation);
            ApproveCommand = new MutexAsyncCommand(ApproveAsync, () => CanApprove);
            CancelApprovalCommand = new MutexAsyncCommand(CancelApprovalAsync, () => CanCancelApproval);
            RefuseCommand = new MutexAsyncCommand(RefuseAsync, () => CanRefuse);
        }

        public bool IsNewReserve { get; protected set; }

        /// <summary>
        /// Compared against Model.State so assigning the current value does nothing at all. A real
        /// change resets the previous reserve, stores the state, renotifies the dependent display
        /// and permission properties, then recomputes rights and runs OnStateChanged.
        /// </summary>
        public override int State
        {
            get { return base.State; }
            set
            {
                if (!Equals(Model.State, value))
                {
                    // Selecting the placeholder goes through the CurrentPreviousReserve setter, so
                    // Model.PreviousReserve is replaced by the placeholder's model before the new
                    // state is stored.
                    CurrentPreviousReserve = _nullItem;
                    base.State = value;
                    OnPropertyChanged("DisplayPendingList");
                    OnPropertyChanged("DisplayPendingSection");
                    OnPropertyChanged("PendingMessage");
                    OnPropertyChanged(nameof(CanModifySubcontractorInfos));
                    OnPropertyChanged(nameof(CanModifyClientQuitusInfos));

                    // Started without awaiting. The rights flags and command states are updated
                    // only when this task completes, after the setter has returned and after
                    // OnStateChanged has run.
                    _ = RefreshMultiLevelRightsAsync();
                    OnStateChanged(value);
                }
            }
        }

        public override string Intitule
        {
            // Null titles are exposed as an empty string, which SaveSuggestionsAsync's
            // IsNullOrEmpty check then treats as no title.
            get { return Model.Intitule ?? ""; }
            set
            {
                Model.Intitule = value;
                OnPropertyChanged("Intitule");
                OnFormValuesChanged();
            }
        }

        public override ITacheChantier Tache
        {
            get => base.Tache;
            set
            {
                base.Tache = value;
                OnFormValuesChanged();
            }
        }

        public override LotChantierModel Lot
        {
            get => base.Lot;
            set
            {
                base.Lot = value;
                OnFormValuesChanged();
            }
        }

        public override EntrepriseModel Entreprise
        {
            get { return Model.Entreprise; }
            set
            {
                Model.Entreprise = value;
                OnPropertyChanged("EntrepriseName");
                OnPropertyChanged("EntrepriseId");
                OnFormValuesChanged();
            }
        }

        public override string Etape
        {
            get { return base.Etape; }
            set
            {
                // Writes before loading finishes are dropped silently, so neither the model nor
                // the changed-form notification sees them.
                if (_isLoaded)
                {
                    base.Etape = value;
                    OnFormValuesChanged();
                }
            }
        }

        public override DateButoirModes DateButoirMode
        {
            get { return base.DateButoirMode; }
            set
            {
                base.DateButoirMode = value;
                // Any mode other than Date clears the deadline. Switching from Date to Asap, for
                // example, replaces a chosen date with NO_DATE_SELECTED, and switching back does
                // not restore it.
                if (DateButoirMode != DateButoirModes.Date)
                    DateButoir = Skeleton.ApplicationServices.NO_DATE_SELECTED;
                OnPropertyChanged(nameof(DateButoirIsDate));
                OnPropertyChanged(nameof(DateButoirIsAsap));
                OnPropertyChanged(nameof(DateButoirIsNa));
                OnFormValuesChanged();
            }
        }

        /// <summary>
        /// These three flags read Model directly and are renotified by the DateButoirMode setter,
        /// which is the only place shown that changes the mode.
        /// </summary>
        public bool DateButoirIsDate => Model.DateButoirMode == DateButoirModes.Date;

        public bool DateButoirIsAsap => Model.DateButoirMode == DateButoirModes.Asap;

        public bool DateButoirIsNa => Model.DateButoirMode == DateButoirModes.Na;

        public ReservePresentationViewModel CurrentPreviousReserve
        {
            // Lazily resolves the selection from Model.PreviousReserveId by matching Model.Id in
            // UnclosedReserves, then caches the match. Before LoadVMAsync fills the list nothing
            // matches, so the getter returns null or the placeholder; LoadVMAsync renotifies this
            // property once the list is filled.
            get
            {
                if ((_currentPreviousReserve == null || _currentPreviousReserve == _nullItem) &&
                    !string.IsNullOrEmpty(Model?.PreviousReserveId))
                {
                    var previous =
                        UnclosedReserves.FirstOrDefault(nc => nc.Model != null && nc.Model.Id == Model.PreviousReserveId);
                    if (previous != null)
                    {
                        _currentPreviousReserve = previous;
                    }
                }

                return _currentPreviousReserve;
            }
            set
            {
                // A null value is ignored and leaves both the model and the selection unchanged.
                // Clearing is done by assigning _nullItem, as the State setter does.
                if (value != null)
                {
                    Model.PreviousReserve = value.Model;
                    _currentPreviousReserve = value;
                    OnPropertyChanged(nameof(CurrentPreviousReserve));
                    OnPropertyChanged("PendingMessage");
                    OnFormValuesChanged();
                }
            }
        }

        public ObservableCollectionExtended<ReservePresentationViewModel> UnclosedReserves { get; set; }

        /// <summary>
        /// The list of reserves to choose a previous one from is shown only in state -1.
        /// </summary>
        public bool DisplayPendingList => State == -1;

        public bool DisplayPendingSection
        {
            // The section also stays visible in state 1 when the model marks its state as
            // computed, so PendingMessage can show the earlier reserve.
            get { return DisplayPendingList || (State == 1 && Model.IsStateComputed); }
        }

        public string PendingMessage
        {
            get
            {
                var message = "";
                // Both conditions must hold before Model.PreviousReserve.Number is read. In every
                // other case the message is empty.
                if (Model.IsStateComputed && State == 1)
                {
                    message = string.Format(Wording.Skeleton.wasPending, Model.PreviousReserve.Number);
                }

                return message;
            }
        }

        /// <summary>
        /// Assigned at the end of LoadVMAsync. ReassignAsync, CancelReassignationAsync and
        /// SaveSuggestionsAsync use it, so they rely on loading having completed.
        /// </summary>
        public ListEntreprisesLotsReserveViewModel ListELRVM
        {
            get => _listELRVM;
            set
            {
                _listELRVM = value;
                OnPropertyChanged(nameof(ListELRVM));
            }
        }

        public override bool IsCorrectible
        {
            get => base.IsCorrectible;
            set
            {
                // CanModifySubcontractorInfos and CanModifyClientQuitusInfos are computed
                // properties that read this flag, so they must be renotified whenever it changes.
                base.IsCorrectible = value;
                
                OnPropertyChanged(nameof(CanModifySubcontractorInfos));
                OnPropertyChanged(nameof(CanModifyClientQuitusInfos));
            }
        }

        public override bool IsValidable
        {
            get => base.IsValidable;
            set
            {
                // Only the client quitus rule reads IsValidable, so only that property is
                // renotified here.
                base.IsValidable = value;
                OnPropertyChanged(nameof(CanModifyClientQuitusInfos));
            }
        }

        public override bool IsEditable
        {
            get => base.IsEditable;
            set
            {
                base.IsEditable = value;
                OnPropertyChanged(nameof(CanModifySubcontractorInfos));
                OnPropertyChanged(nameof(CanModifyClientQuitusInfos));
            }
        }

        /// <summary>
        /// Exists only for OBVOBEX OPR reserves. LoadFieldsAsync creates it, and HasChanged and
        /// ValidateAsync check it for null before use.
        /// </summary>
        public AppointmentsFieldViewModel AppointmentsFieldViewModel
        {
            get => _appointmentsFieldViewModel;
            set
            {
                _appointmentsFieldViewModel = value;
                OnPropertyChanged(nameof(AppointmentsFieldViewModel));
            }
        }
        
        public bool CanApprove
        {
            get => _canApprove;
            set
            {
                _canApprove = value;
                OnPropertyChanged(nameof(CanApprove));
                // After the notification, ChangeCanExecute makes bound controls requery the
                // command predicate. The ?. skips this while the command property is null.
                ApproveCommand?.ChangeCanExecute();
            }
        }

        public bool CanCancelApproval
        {
            get => _canCancelApproval;
            set
            {
                _canCancelApproval = value;
                OnPropertyChanged(nameof(CanCancelApproval));
                CancelApprovalCommand?.ChangeCanExecute();
            }
        }

        public bool CanReassign
        {
            get => _canReassign;
            set
            {
                _canReassign = value;
                OnPropertyChanged(nameof(CanReassign));
                ReassignCommand?.ChangeCanExecute();
            }
        }

        public bool CanCancelReassignation
        {
            get => _canCancelReassignation;
            set
            {
                _canCancelReassignation = value;
                OnPropertyChanged(nameof(CanCancelReassignation));
                CancelReassignationCommand?.ChangeCanExecute();
            }
        }

        public bool CanRefuse
        {
            get => _canRefuse;
            set
            {
                _canRefuse = value;
                OnPropertyChanged(nameof(CanRefuse));
                RefuseCommand?.ChangeCanExecute();
            }
        }

        public override bool IsReserveAssignedToCurrentUser
        {
            get => base.IsReserveAssignedToCurrentUser;
            set
            {
                base.IsReserveAssignedToCurrentUser = value;
                // CanCorrect and CanCancelCorrection depend on this flag, and
                // RefreshCorrectionContext renotifies the properties derived from them.
                RefreshCorrectionContext();
            }
        }

        public bool CanDoMultiLevelAction
        {
            get => _canDoMultiLevelAction;
            set
            {
                _canDoMultiLevelAction = value;
                OnPropertyChanged(nameof(CanDoMultiLevelAction));
                RefreshCorrectionContext();
            }
        }

        public bool HasApprobationToDo
        {
            get => _hasApprobationToDo;
            set
            {
                _hasApprobationToDo = value;
                OnPropertyChanged(nameof(HasApprobationToDo));
                RefreshCorrectionContext();
            }
        }

        /// <summary>
        /// Correction needs the base rule, multi-level rights, IsCorrectible, and either an
        /// assignment to the user or a pending approval. For example, a user who is not assigned
        /// but has an approval to do can still correct when the other three flags hold.
        /// </summary>
        public override bool CanCorrect => base.CanCorrect && CanDoMultiLevelAction &&
                                           (IsReserveAssignedToCurrentUser || HasApprobationToDo) &&
                                           IsCorrectible;

        /// <summary>
        /// The approval-only route is narrower here: the user must also be the last one to have
        /// corrected. An assigned user does not need that check.
        /// </summary>
        public override bool CanCancelCorrection => base.CanCancelCorrection && CanDoMultiLevelAction &&
                                                    (IsReserveAssignedToCurrentUser || (HasApprobationToDo && IsUserLastToHaveCorrected())) &&
                                                    IsCorrectible;

        /// <summary>
        /// In editable mode the rule follows IsCorrectible alone. Otherwise either correction
        /// action unlocks it: IsEditable false, CanCorrect false and CanCancelCorrection true give
        /// true.
        /// </summary>
        public override bool CanModifySubcontractorInfos => IsEditable ? IsCorrectible : CanCorrect || CanCancelCorrection;

        /// <summary>
        /// The conditional operator binds looser than &amp;&amp;, so the test is (State 2 or 3) and
        /// IsEditable. For example, State 2, editable, IsCorrectible false and IsValidable true
        /// give true, while State 1 falls back to the correction rights.
        /// </summary>
        public bool CanModifyClientQuitusInfos => (State == 2 || State == 3) && IsEditable
                                                    ? IsCorrectible || IsValidable
                                                    : CanCorrect || CanCancelCorrection;

        public MutexAsyncCommand ReassignCommand { get; set; }

        public MutexAsyncCommand CancelReassignationCommand { get; set; }

        public MutexAsyncCommand ApproveCommand { get; set; }

        public MutexAsyncCommand CancelApprovalCommand { get; set; }

        public MutexAsyncCommand RefuseCommand { get; set; }

        public Command ChangeDateModeCommand { get; set; }

        private void OnStateChanged(int newState)
        {
            // Going back to state 1 wipes the approvals for supervisors and for users with issuer
            // assignations. For supervisors the assignation list is never enumerated.
            if ((newState == 1 && (_isCurrentUserSupervisor || _utilisateurAssignations.Any())))
            {
                Model.Approvals.Clear();
            }
        }

        /// <summary>
        /// The checks run one after another and stop at the first false. Both the Lot and
        /// Entreprise legacy fields must be enabled, the user must not be a supervisor of the root,
        /// must have no issuer assignation, and their profile must be allowed to modify the
        /// reserve. The other five Can*Async checks begin with this one.
        /// </summary>
        private async Task<bool> CanDoMultiLevelActionAsync()
        {
            var result = await LegacyFieldTools.IsLegacyFieldEnabled("LotFieldId");
            if (result)
                result = await LegacyFieldTools.IsLegacyFieldEnabled("EntrepriseFieldId");
            if (result)
                result = !await Session.CurrentUser.IsSupervisor(await Model.GetRootAsync());
            if (result)
                result = !(await Model.GetUserTacheEntreprisesInIssuerAssignationsAsync()).Any();
            if (result)
                result = await Model.CanProfilModifyReserveAsync(await Model.GetRootAsync(), Model.GetModule(), _reserveAccessService.ModuleContext);
            return result;
        }

        /// <summary>
        /// The user's pairs from the root's advanced assignations are fetched before any check
        /// runs, even when the later checks fail.
        /// </summary>
        private async Task<bool> CanReassignAsync()
        {
            var userTachesEntreprises =
                (await (await Model.GetRootAsync()).GetAdvancedAssignationsAsync())
                .GetUserTachesEntreprises(Session.CurrentUser.UserKey);
            //Cas 1: Une réserve qui vient d'un intervenant et sur laquelle on peut agir (en levée ou en correction)
            var result = await CanDoMultiLevelActionAsync() && Model.State == 1;
            // Reassigning also needs at least one target pair. Then either the reserve is assigned
            // to the user, or the user is next to approve and none of their pairs already appear
            // in the reassignation chain Model.Assignations.
            if (result)
                result = (await GetReassignationTachesEntreprisesAsync()).Any();
                if (result)
                {
                    result = await Model.IsReserveAssignToCurrentUserAsync() ||
                             (await Model.IsUserNextToApproveAsync() &&
                              !userTachesEntreprises.Intersect(Model.Assignations).Any());
                }

            return result;
        }

        /// <summary>
        /// Undoing a reassignation in state 1 only needs one of the user's pairs to be present in
        /// Model.Assignations. CancelReassignationAsync rewinds the chain to that pair.
        /// </summary>
        private async Task<bool> CanCancelReassignationAsync()
        {
            var result = await CanDoMultiLevelActionAsync() && Model.State == 1;
            if (result)
                result = (await Model.GetUserTacheEntreprisesInAssignationsAsync()).Any();
            return result;
        }

        /// <summary>
        /// Approving and refusing use identical rules: state 2 and the user is next in the approval
        /// order.
        /// </summary>
        private async Task<bool> CanApproveAsync()
        {
            //Cas 1: Une réserve que l'utilisateur peut approuver 
            var result = await CanDoMultiLevelActionAsync() && Model.State == 2;
            //Une réserve qui est devant être approuvée par cet utilisateur
            if (result)
                result = await Model.IsUserNextToApproveAsync();
            return result;
        }

        /// <summary>
        /// Cancelling is offered instead to the user recorded as the last approver, still in state
        /// 2.
        /// </summary>
        private async Task<bool> CanCancelApprovalAsync()
        {
            //Cas 1: Une réserve que l'utilisateur peut approuver 
            var result = await CanDoMultiLevelActionAsync() && Model.State == 2;
            if (result)
                //Une réserve qui a déjà été approuvée par l'utilisateur
                result = await Model.IsUserLastToHaveApprovedAsync();
            return result;
        }
        private async Task<bool> CanRefuseAsync()
        {
            //Cas 1: Une réserve que l'utilisateur peut approuver 
            var result = await CanDoMultiLevelActionAsync() && Model.State == 2;
            if (result)
                //Une réserve qui est devant être approuvée par cet utilisateur
                result = await Model.IsUserNextToApproveAsync();
            return result;
        }

        /// <summary>
        /// Extends the base refresh with the two modification rules, which read the correction
        /// flags.
        /// </summary>
        protected override void RefreshCorrectionContext()
        {
            base.RefreshCorrectionContext();
            OnPropertyChanged(nameof(CanModifySubcontractorInfos));
            OnPropertyChanged(nameof(CanModifyClientQuitusInfos));
        }

        /// <summary>
        /// Takes the user's pairs from the reserve's site assignations and maps them through the
        /// root's advanced assignations to reachable pairs. It then removes the reserve's own
        /// current pair. An empty result disables reassignation in CanReassignAsync.
        /// </summary>
        protected async Task<IEnumerable<TacheEntreprise>> GetReassignationTachesEntreprisesAsync()
        {
            var reserveTacheEntreprise = new TacheEntreprise(Model.TacheId, Model.EntrepriseId);
            var tachesEntreprises = new List<TacheEntreprise>();
            tachesEntreprises.AddRange((await Model.GetReserveSiteAssignationsAsync()).GetUserTachesEntreprises(Session.CurrentUser.UserKey));
            return (await (await Model.GetRootAsync())
                .GetAdvancedAssignationsAsync()).GetAssignations(tachesEntreprises)
                .Except(EnumerableTools.AsEnumerable(reserveTacheEntreprise))
                .ToList();
        }

        protected async Task ReassignAsync()
        {
            var assignations = new List<AssignationModel>();
            var assignationsChantier = await (await Model.GetRootAsync()).GetAllAssignationModelsAsync();
            // Each target pair is matched to the site assignation model with the same tache id and
            // entreprise id. The list stays in the order of the targets.
            foreach (var tacheEntreprise in await GetReassignationTachesEntreprisesAsync())
            {
                assignations.Add(assignationsChantier.FirstOrDefault(
                    a => new TacheEntreprise(a.Tache.Id, a.Entreprise.Id).Equals(tacheEntreprise)));
            }

            // The copy given to the change dialog has its Tache and Entreprise cleared, so Model
            // itself is changed only after the user validates.
            var reserveCopied = Model.Copy();
            reserveCopied.Tache = null;
            reserveCopied.Entreprise = null;
            var tacheEntrepriseChangeVM = new TacheEntrepriseChangeViewModel(reserveCopied);

            // The taches are loaded in parallel. Task.WhenAll keeps their order aligned with the
            // assignations list passed alongside them.
            var tachesTask = assignations.Select(assign => assign.GetTacheAsync()).ToList();
            var taches = await Task.WhenAll(tachesTask);

            var (validated, tache, entreprise) = await tacheEntrepriseChangeVM.LaunchNewTacheEntrepriseChangeAsync(assignations
                .Select(assign => new AssignationViewModel(assign)).ToList(),
                taches.Select(tacheChantier => new LotChantierViewModel(tacheChantier)).ToList());
            if (validated)
            {
                // This pair is built before Model.Tache and Model.Entreprise are overwritten
                // below, so it describes the holder before the reassignation.
                var reserveTacheEntreprise = new TacheEntreprise(Model.TacheId, Model.EntrepriseId);
                var selectedTacheEntreprise = new TacheEntreprise(tache.Id , entreprise.Id);
                var reserveReassignations = (await Model.GetReserveSiteAssignationsAsync()).GetAssignations(EnumerableTools.AsEnumerable(reserveTacheEntreprise));
                // Which pair is pushed onto the chain depends on the choice. A target reachable
                // from the reserve's own pair pushes that pair; any other choice pushes the first
                // reserve approver's pair.
                if (reserveReassignations.Contains(selectedTacheEntreprise))
                {
                    Model.Assignations.Add(new TacheEntreprise(Model.TacheId, Model.EntrepriseId));
                }
                else
                {
                    var reserveApprover = (await Model.GetReserveApproversAsync()).FirstOrDefault();
                    Model.Assignations.Add(new TacheEntreprise(reserveApprover.IdTache, reserveApprover.IdEntreprise));
                }
                Model.Tache = tache;
                Model.Entreprise = entreprise;
                OnFormValuesChanged();
                // Rights are recomputed after the change because CanReassign and
                // CanCancelReassignation depend on Model.Assignations and on who now holds the
                // reserve.
                await RefreshMultiLevelRightsAsync();
                ListELRVM.OnCurrentPropertiesChanged();
            }
        }

        protected async Task CancelReassignationAsync()
        {
            var userAssignations = await Model.GetUserTacheEntreprisesInAssignationsAsync();
            // The user's last pair in the chain is the point to rewind to. Its tache and
            // entreprise become the reserve's holder again.
            var lastUserAssignation = userAssignations.LastOrDefault();

            var assignationChantier = (await (await Model.GetRootAsync()).GetAllAssignationModelsAsync()).FirstOrDefault(assignation => assignation.Tache.Id.Equals(lastUserAssignation.IdTache) && assignation.Entreprise.Id.Equals(lastUserAssignation.IdEntreprise));
            
            Model.Tache = await assignationChantier.GetTacheAsync();
            Model.Entreprise = await assignationChantier.GetEntrepriseAsync();
            // Cuts the chain from that pair's first index to the end. With [A, B, C] and B at
            // index 1, RemoveRange(1, 2) leaves [A].
            Model.Assignations.RemoveRange(Model.Assignations.IndexOf(lastUserAssignation), Model.Assignations.Count - Model.Assignations.IndexOf(lastUserAssignation));
            OnFormValuesChanged();
            await RefreshMultiLevelRightsAsync();
            ListELRVM.OnCurrentPropertiesChanged();
        }

        protected async Task ApproveAsync()
        {
            // The history entry records every one of the user's approver pairs, but only the last
            // of them is added to Approvals.
            var approvers = await Model.GetUserTacheEntreprisesInApproversAsync();
            Model.ApprovalHistory.Add(new ApprovalHistoryElement(ApprovalHistoryState.Approved,
                Session.CurrentUser.UserKey, DateTime.UtcNow) {Approvers = new List<TacheEntreprise>(approvers)});
            Model.Approvals.Add(approvers.LastOrDefault());
            OnFormValuesChanged();
            await RefreshMultiLevelRightsAsync();
        }

        protected async Task CancelApprovalAsync()
        {
            var userApprovals = await Model.GetUserTacheEntreprisesInApprovalsAsync();

            // Each of the user's pairs is removed from Approvals, and the Cancelled history entry
            // lists the same pairs.
            foreach (var approval in userApprovals)
            {
                Model.Approvals.Remove(approval);
            }
            Model.ApprovalHistory.Add(new ApprovalHistoryElement(ApprovalHistoryState.Cancelled, 
                Session.CurrentUser.UserKey, DateTime.UtcNow) {Approvers = new List<TacheEntreprise>(userApprovals)});
            OnFormValuesChanged();
            await RefreshMultiLevelRightsAsync();
        }

        protected async Task RefuseAsync()
        {
            // Model.State is written directly rather than through the State setter. The
            // previous-reserve reset and OnStateChanged therefore do not run, and State is
            // renotified by hand.
            Model.State = 1;
            Model.Approvals.Clear();
            OnFormValuesChanged();
            OnPropertyChanged(nameof(State));
            await RefreshMultiLevelRightsAsync();
        }

        /// <summary>
        /// The rights are computed in sequence and each one is assigned as soon as it is known.
        /// Observers may see a mix of old and new flags between awaits. CanDoMultiLevelActionAsync
        /// runs six times in all, once here and once inside each of the five action checks.
        /// </summary>
        public async Task RefreshMultiLevelRightsAsync()
        {
            CanDoMultiLevelAction = await CanDoMultiLevelActionAsync();
            CanReassign = await CanReassignAsync();
            CanCancelReassignation = await CanCancelReassignationAsync();
            CanApprove = await CanApproveAsync();
            CanCancelApproval = await CanCancelApprovalAsync();
            CanRefuse = await CanRefuseAsync();
            // The last two assignments each trigger RefreshCorrectionContext through their
            // setters.
            IsReserveAssignedToCurrentUser = await Model.IsReserveAssignToCurrentUserAsync();
            HasApprobationToDo = (await Model.GetUserTacheEntreprisesInApproversAsync()).Any();
        }

        private void ChangeDateMode(DateButoirModes mode)
        {
            DateButoirMode = mode;
        }

        /// <summary>
        /// Any property change on a field view model, or on the appointments view model, counts as
        /// a form change. It is attached in LoadFieldsAsync and removed in Unload.
        /// </summary>
        private void FieldVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnFormValuesChanged();
        }

        /// <summary>
        /// Records values typed by the user as site suggestions, then saves them once at the end.
        /// Nothing happens when OriginalModel is null or has no root.
        /// </summary>
        protected async Task SaveSuggestionsAsync()
        {
            var currentTache = Model.Tache;
            var site = OriginalModel != null ? await OriginalModel.GetRootAsync() : null;
            if (site != null)
            {
                // The title becomes a reserve-type suggestion for the current tache only when it
                // is non-empty, a tache is set, and it is not already one of ListELRVM's types.
                if (!string.IsNullOrEmpty(Intitule) && currentTache != null && !ListELRVM.ListeReservesType.Select(x => x.Content).Contains(Intitule))
                {
                    (await site.GetSuggestionsAsync()).AddReserveTypeSuggestion(currentTache.Id, Intitule);
                }

                foreach (FieldViewModelBase fieldVM in FieldsVMs)
                {
                    // Champs dropdown
                    var openStringListVM = fieldVM as OpenStringListFieldViewModel;
                    // Only a dropdown whose value changed and is non-empty, and not among its
                    // options, adds a form suggestion under that field's Id.
                    if (openStringListVM != null && openStringListVM.HasChanged && !String.IsNullOrEmpty(openStringListVM.SelectedValue) )
                    {
                        if (!openStringListVM.Options.Select(o => o.Content).Contains(openStringListVM.SelectedValue))
                        {
                            (await site.GetSuggestionsAsync()).AddReserveFormsSuggestion(openStringListVM.Id, openStringListVM.SelectedValue);
                        }
                    }

                    // Champs localisation
                    var localisationFieldVM = fieldVM as LocalisationFieldViewModel;
                    // Localisation and observations are reserve-level values. They are checked
                    // against the first matching field of each kind, and against every further one
                    // if several exist.
                    if (localisationFieldVM != null && !string.IsNullOrEmpty(Localisation))
                    {
                        if (!localisationFieldVM.ListLocalisations.Select(x => x.Content).Contains(Localisation))
                        {
                            (await site.GetSuggestionsAsync()).AddLocalisationSuggestion(
                                (Localisation));
                        }
                    }

                    // Champs observation
                    var observationsFieldVM = fieldVM as ObservationFieldViewModel;
                    if (observationsFieldVM != null && !string.IsNullOrEmpty(Observations))
                    {
                        if (!observationsFieldVM.ListObservations.Select(x => x.Content).Contains(Observations))
                        {
                            (await site.GetSuggestionsAsync()).AddObservationsSuggestion(Observations);
                        }
                    }
                }

                await (await site.GetSuggestionsAsync()).Save();
            }
        }

        /// <summary>
        /// Opens the selected attachment full screen, using the non-subcontractor photos' view as
        /// the gallery to browse.
        /// </summary>
        protected override async Task OpenPieceJointeFullScreen(object param)
        {
            await Skeleton.ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentItemGallery, (IEnumerable<IGalleryPhoto>)NonSTPhotos.View);
        }

        protected override async Task OpenSTPieceJointeFullScreen(object param)
        {
            await Skeleton.ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentSTItemGallery, (IEnumerable<IGalleryPhoto>)STPhotos.View);
        }

        /// <summary>
        /// The base load runs first, then the permission flags are read from the same root and
        /// module context. The supervisor flag and issuer assignations are cached for
        /// OnStateChanged before rights are computed.
        /// </summary>
        protected async override Task LoadVMAsync(INavigationParameter initData, System.Threading.CancellationToken ct = default)
        {
            await base.LoadVMAsync(initData, ct);
            var module = Model.GetModule();
            var site = await Model.GetRootAsync();
            IsValidable = await Model.CanValidateReserveAsync(site, module, _reserveAccessService.ModuleContext);
            IsAbortable = await Model.CanAbortReserveAsync(site, module, _reserveAccessService.ModuleContext);
            IsPendable = await Model.CanPendReserveAsync(site, module, _reserveAccessService.ModuleContext);
            IsCorrectible = await Model.CanCorrectReserveAsync(site, module, _reserveAccessService.ModuleContext);
            _isCurrentUserSupervisor = await Session.CurrentUser.IsSupervisor(await Model.GetRootAsync());
            _utilisateurAssignations = await Model.GetUserTacheEntreprisesInIssuerAssignationsAsync();

            await RefreshMultiLevelRightsAsync();
            var lrvm = new ListEntreprisesLotsReserveViewModel(this, true);
            var tempList = new List<ReservePresentationViewModel>();
            // The slower setup runs inside Task.Run with the cancellation token. ListELRVM and
            // UnclosedReserves are assigned only after it completes.
            await Task.Run(async () =>
            {
                await lrvm.InitSpecific((await (await Model.GetRootAsync())
                        .GetAssignationRightsAssignationsAsync(Session.CurrentUser))
                    .Select(assign => new AssignationViewModel(assign)).ToList()
                    , (await (await Model.GetRootAsync())
                            .GetAssignationRightsTachesAsync(Session.CurrentUser))
                        .Select(tache => new LotChantierViewModel(tache)).ToList(),
                    await (await Model.GetRootAsync()).GetSuggestionsAsync());
                await lrvm.InitializeCurrentValues();
                var allEntreprises = new List<ReserveViewModelBase>();
                var parentProject = await Model.GetParentProjectAsync();
                PartBaseModel parent = parentProject;
                // Plan is set only when the parent project is a PlanModel, otherwise it becomes
                // null. CancelAsync later reads Plan's id.
                Plan = parent as PlanModel;
                if (parent != null)
                {
                    var reserves = await _reserveAccessService.GetReservesAsync(await Model.GetRootAsync(), parent,
                        ct);
                    // Every reserve under the same parent goes through the item resolver. The
                    // reserve being edited and closed reserves are then dropped, and the rest are
                    // sorted by Number.
                    var allReserves = reserves.Select(r => r.Accept<ReserveItemViewModel>(new ReserveItemViewModelResolver(_reserveAccessService))).ToList();
                    allEntreprises = allReserves.OfType<ReserveViewModelBase>()
                        .Where(r => r.Model.Id != Model.Id && !r.State.IsClosed())
                        .OrderBy(p => p.Number)
                        .ToList();
                }


                // The placeholder comes first, followed by the other open reserves that have the
                // same parent name and reserve module as this one.
                tempList.AddRange(new List<ReservePresentationViewModel>().Concat(new List<ReservePresentationViewModel> {_nullItem})
                    .Concat(allEntreprises.Where(r => r.ParentName == this.ParentName && r.Model.ReserveModuleId == this.Model.ReserveModuleId)
                        .Distinct().Select(x => new ReservePresentationViewModel(x.Model))).ToList());
                // When several entries share a ShortResume, each member of the group gets its
                // position plus one as ShortResumeIndex. Three identical summaries get "1", "2"
                // and "3", while unique ones are left as they are.
                var shortresumes2 = tempList.GroupBy(r => r.ShortResume).ToList();
                if (shortresumes2.Any(g => g.Count() > 1))
                {
                    foreach (var shorregroup in shortresumes2.Where(g => g.Count() > 1).ToList())
                    {
                        foreach (var reserve in shorregroup)
                        {
                            reserve.ShortResumeIndex = (shorregroup.IndexOf(reserve) + 1).ToString();
                        }
                    }
                }
            }, ct);
            ListELRVM = lrvm;
            // Temporary suggestions reach ListELRVM only here, after it has been created.
            ListELRVM.SetTemporarySuggestions(_tempSuggestions);
            UnclosedReserves.AddRange(tempList);
            // The list is filled only now, so CurrentPreviousReserve is renotified and its getter
            // can resolve Model.PreviousReserveId against it.
            OnPropertyChanged(nameof(CurrentPreviousReserve));
            await LoadFieldsAsync();
            _isLoaded = true;
        }

        /// <summary>
        /// Detaches the change handler from each field view model and unloads the title field.
        /// </summary>
        public void Unload()
        {
            foreach (var fieldVM in FieldsVMs)
            {
                fieldVM.PropertyChanged -= FieldVM_PropertyChanged;
                if (fieldVM is ReserveIntituleFieldViewModel intituleVM)
                {
                    intituleVM.Unload();
                }
            }
        }
        
        /// <summary>
        /// Only stores the values. They are applied during loading, so a call made after
        /// LoadVMAsync has no effect on the fields already created.
        /// </summary>
        public void SetTemporarySuggestions(IEnumerable<string> suggestions)
        {
            _tempSuggestions = suggestions;
        }

        /// <summary>
        /// Creates a view model for each enabled field of the current form template, all in
        /// parallel. Task.WhenAll keeps template order. The results are appended to FieldsVMs, so
        /// calling this again adds a second set.
        /// </summary>
        public async Task LoadFieldsAsync()
        {
            var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

            // Pre-load for Tache field
            IEnumerable<Task<FieldViewModelBase>> tachesCreateVM = reserveFormTemplate.EnabledFields.Select(async field => ReserveFieldViewModelFactory.CreateViewModel(field, Model, await Model.GetRootAsync(), ListELRVM));
            var taches = await Task.WhenAll(tachesCreateVM);

            FieldsVMs.AddRange(taches.ToList());

            // Only OBVOBEX OPR reserves get the appointments field. It is held outside FieldsVMs and
            // checked separately in HasChanged and ValidateAsync.
            if (Model is ReserveOprModel oprReserve && oprReserve.IsObvobex)
            {
                var appointmentField = new CustomField();
                appointmentField.Id = "AppointmentFieldId";
                appointmentField.IsEnabled = true;
                AppointmentsFieldViewModel = new AppointmentsFieldViewModel(appointmentField, await Model.GetRootAsync(), oprReserve, IsEditable);
                // As with the other fields, the handler is attached only after loading, so changes
                // raised while loading do not mark the form changed.
                await AppointmentsFieldViewModel.LoadVMAsync();
                AppointmentsFieldViewModel.PropertyChanged += FieldVM_PropertyChanged;
            }

            // Each field is loaded before its handler is attached. Property changes raised by
            // LoadVMAsync therefore never reach OnFormValuesChanged.
            foreach (FieldViewModelBase fieldVM in FieldsVMs)
            {
                // Preload field data
                await fieldVM.LoadVMAsync();
                
                // Set property changed handler
                fieldVM.PropertyChanged += FieldVM_PropertyChanged;

                // Where supported, add temporary suggestions
                if ((fieldVM is IAcceptTemporarySuggestions suggField) && _tempSuggestions != null)
                {
                    suggField.AddTemporarySuggestions(_tempSuggestions);
                }
            }
        }
        public override async Task<bool> HasChanged()
        {
            // Reports a change when the model differs from the original under the current
            // template, when any photo action is recorded, or when the appointments field reports
            // a change.
            return !((Model.CheckEquality(OriginalModel, await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync()))
                     && !PhotosHistory.Any())
                ||
                (
                    AppointmentsFieldViewModel != null
                    && AppointmentsFieldViewModel.HasChanged
                );
        }

        public override async Task CancelAsync()
        {
            // Only new reserves need undoing. For existing ones, edits live in Model and
            // OriginalModel is written only by ValidateAsync.
            if (IsNewReserve)
            {
                if (_reserveAccessService is IReserveCreateService iCreateService)
                    await iCreateService.DecrementCurrentNumberAsync(await Model.GetRootAsync(), this.Plan?.Id);

                foreach (var action in PhotosHistory)
                {
                    // Only photos added during this edit are removed from the cache, since nothing
                    // else refers to them.
                    if (action.Action == GalleryPossibleAction.Added)
                    {
                        await ResourceBringerService.Instance.DeleteFileFromCacheAsync(
                            Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
                    }
                }

                // The local record created for the new reserve is deleted.
                await OriginalModel.DeleteLocalAsync();
            }
        }

        public override async Task<bool> ValidateAsync()
        {
            var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

            //Pop-up de confirmation dans le cas d’une date de levée inférieure à la date du jour.
            if (reserveFormTemplate.EnabledFields.Any(f => string.Equals(f.Id, "DateButoirFieldId")) && (DateButoirIsDate && OriginalModel.DateButoir.Date != DateButoir.Date && DateButoir.Date.CompareTo(DateTools.LocalTodayAtMidnightUtc()) < 0))
            {
                if (!await Messager.MessageAsync(Wording.Skeleton.dateErrorTitle, Wording.Skeleton.dateErrorMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel))
                {
                    return false;
                }
            }
            
            // Both comparisons are made before OriginalModel is overwritten, because afterwards
            // they would always match.
            var hasStateChanged = !Equals(OriginalModel.State, Model.State);
            var hasPreviousReserveChanged = OriginalModel.PreviousReserveId != Model.PreviousReserveId;
            if (IsNewReserve)
            {
                // A new reserve gets its initial history entries instead of a state-change entry.
                Model.AddFirstHistoElements();
            }
            else if (hasStateChanged || hasPreviousReserveChanged)
            {
                // Correction State = Suspendue & PreviousReserve is set
                if (Model.State == -1)
                {
                    // Only entries for state -1 carry the previous reserve id. Entries for any
                    // other state store null.
                    Model.StateHistory.Add(new StateHistoryElement(Session.CurrentUser.UserKey, DateTime.UtcNow, Model.State, Model.PreviousReserveId));
                }
                else
                {
                    Model.StateHistory.Add(new StateHistoryElement(Session.CurrentUser.UserKey, DateTime.UtcNow, Model.State, null));
                }

            }

            // Brings OriginalModel in line with the edited Model. OriginalModel is the instance
            // saved below.
            OriginalModel.Clone(Model);

            foreach (var action in PhotosHistory)
            {
                // Cached files of deleted or modified photos are dropped, which makes later reads
                // fetch the current versions.
                if (action.Action == GalleryPossibleAction.Deleted || action.Action == GalleryPossibleAction.Modified)
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(
                        Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
                }
            }

            if (AppointmentsFieldViewModel != null)
            {
                await AppointmentsFieldViewModel.Save();
            }

            // The reserve itself is saved after the appointments. Suggestions are recorded only
            // after it, and last the reserve is passed to the fast-creation helper.
            await OriginalModel.Save();
            await SaveSuggestionsAsync();
            OprFastCreationHelper.SaveReserveForFastCreation(OriginalModel);
            return true;
        }
    }
}
