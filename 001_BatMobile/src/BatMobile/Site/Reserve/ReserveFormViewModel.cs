/*
 * Drives the page that edits one reserve: the given edition view model becomes the description
 * tab, and InitNewForm builds sibling tabs for history, relances, subcontractor and comments, plus
 * counter-defect and client tabs for OBVOBEX OPR reserves. Tab events are routed through handlers
 * kept in fields so that edits recompute HasChanged, which drives CanBeChecked and decides whether
 * leaving the page validates or cancels. Only the description loads up front in LoadVMAsync, which
 * also computes edit, delete and relance rights; the other tabs load when their selection command
 * runs. Previous, next and specific navigation reuse this page: pending changes are validated, the
 * old tabs are unloaded, InitNewForm rebuilds them and InitAsync reloads. Validations add
 * ReserveActionItem entries to a static list, and GoBack adds one more for cancel or delete, hands
 * the list to the previous page and clears it.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services.Messager;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Site.Reserve.FormTabs;
using BatMobile.Site.Reserve.FormTabs.History;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Humanizer;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.FormTabs.Comments;
using BatMobile.Site.Reserve.Comments;
using BatMobile.Site.Reserve;
using BatMobile.Modules;
using BatMobile.Site.Reserve.Relance;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Plan;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.Reserve.FormTabs.Subcontractor;

using SubcontractorTabViewModel = BatMobile.Site.Reserve.FormTabs.Subcontractor.SubcontractorTabViewModel;
namespace BatMobile.Site.Reserve
{
    /// <summary>
    /// Represents the base view model for reserve edition.
    /// </summary>
    public class ReserveFormViewModel : PageSkeletonViewModelBase, IExportContext
    {
        #region Member

        /// <summary>
        /// Each tab subscription is kept as a WeakEventHandler in a field so the same Handler
        /// delegate can be removed later in UnloadAsync or UnsubscribeEvent. InitNewForm recreates
        /// this handler and the next three for every reserve shown.
        /// </summary>
        private WeakEventHandler<EventArgs> _descriptionVMIsAnnotatingChangedHandler;
        private WeakEventHandler<EventArgs> _historyVMRelanceRemovedHandler;
        private WeakEventHandler<EventArgs> _relanceVMRelanceAddedHandler;
        private WeakEventHandler<EventArgs> _commentVMCommentsChangedHandler;
        private WeakEventHandler<EventArgs> _reserveVMValuesChangedHandler;
        private bool _showReserveSelector;
        private bool _isObvobex;
        /// <summary>
        /// Created once in the constructor and subscribed to each new DescriptionVM, so the same
        /// instance must be unsubscribed from the old DescriptionVM before InitNewForm attaches it
        /// to the next one.
        /// </summary>
        protected WeakEventHandler<EventArgs> _descriptionVMFormValuesChangedHandler;
        protected IReserveAccessService _reserveAccessService;
        /// <summary>
        /// Set by InitNewForm to the edition view model's Model; it is the position used by
        /// ReserveSequenceManager for previous/next and is the value of NavigationId.
        /// </summary>
        protected ReserveModelBase _reserve;
        protected SiteModel _site;
        protected bool _hasChanged;
        protected bool _isNewReserve;
        protected bool _isEditable;
        protected bool _isDeletable;
        protected AsyncCanExecuteCommandHelper _planInfoCommandHelper;
        protected ReserveRelanceService _relanceHelper;
        /// <summary>
        /// IsPoppingAsync removes this Handler from EditedReserveChanged without a null check, so
        /// the field is expected to be assigned before the page is popped.
        /// </summary>
        public WeakEventHandler<EventArgs> EditedReserveHandler;

        /// <summary>
        /// Static, so every instance of this view model shares one list. ValidateCurrentFormAsync
        /// appends to it, including each validation done while moving to another reserve, and
        /// GoBack clears it after navigating back. Example: validating reserve A, moving to B, then
        /// validating B and leaving passes both items to the previous page.
        /// </summary>
        protected static List<ReserveActionItem> ActionsLocalHistory = new List<ReserveActionItem>();

        #endregion

        /// <summary>
        /// Raised with null event args once LaunchEditionForReserveAsync has switched the page to
        /// another reserve.
        /// </summary>
        public event EventHandler EditedReserveChanged;

        #region Properties

        /// <summary>
        /// Ordered documents used by the previous/next commands; when the constructor receives
        /// none, an empty sequence is used.
        /// </summary>
        public DocumentEditionSequenceManager ReserveSequenceManager { get; }
        public bool IsNewReserve
        {
            get => _isNewReserve;
            // CanBeChecked is derived from this value, so its change is raised here as well.
            protected set
            {
                _isNewReserve = value;
                OnPropertyChanged(nameof(IsNewReserve));
                OnPropertyChanged(nameof(CanBeChecked));
            }
        }
        public bool IsObvobex
        {
            get => _isObvobex;
            set
            {
                _isObvobex = value;
                OnPropertyChanged(nameof(IsObvobex));
            }
        }

        public RelancesViewModel RelancesVM { get; private set; }

        public ReserveEditionViewModelBase DescriptionVM { get; protected set; }

        public HistoryTabViewModel HistoryVM { get; protected set; }

        public CommentsTabViewModel CommentsVM { get; private set; }

        public ContreReserveTabViewModel ContreReserveVM { get; private set; }
        public ClientReserveTabViewModel ClientReserveVM { get; private set; }
        public SubcontractorTabViewModel SubcontractorVM { get; private set; }

        #region Command

        public MutexAsyncCommand DescriptionSelectedCommand { get; set; }
        public MutexAsyncCommand SubcontractorSelectedCommand { get; set; }
        public MutexAsyncCommand HistorySelectedCommand { get; set; }
        public MutexAsyncCommand CommentsSelectedCommand { get; set; }
        public MutexAsyncCommand CounterDefectSelectedCommand { get; set; }
        public MutexAsyncCommand ClientSelectedCommand { get; set; }

        #endregion

        public override string NavigationId => _reserve.Id;
        /// <summary>
        /// Title is the uppercase number wording followed by the description tab's number
        /// presentation, so it reads DescriptionVM and must be raised again after that tab is
        /// replaced.
        /// </summary>
        public override string Title => Wording.Skeleton.numberUppercase + DescriptionVM.NumberPresentation;
        public override string Subtitle => DescriptionVM.ParentName;
        public bool CanEdit => IsEditable && !IsLoading;
        /// <summary>
        /// The setter refreshes every command whose can-execute reads IsEditable:
        /// ValidateAndCreateNext through CanCreateNext, SendRelance through CanEdit, and the
        /// history commands through the canEdit lambda given in InitNewForm.
        /// </summary>
        public virtual bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
                OnPropertyChanged(nameof(CanEdit));
                ValidateAndCreateNextCommand?.ChangeCanExecute();
                SendRelanceCommand?.ChangeCanExecute();
                HistoryVM?.ChangeCanExecuteCommands();
            }

        }

        public bool IsDeletable
        {
            get => _isDeletable;
            set
            {
                _isDeletable = value;
                OnPropertyChanged(nameof(IsDeletable));
                // DeleteCommand is used without a null check; IsDeletable is first assigned in
                // LoadVMAsync, after the constructor has created the command.
                DeleteCommand.ChangeCanExecute();
            }

        }

        public bool HasChanged
        {
            get => _hasChanged;
            set
            {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(CanBeChecked));
            }
        }

        /// <summary>
        /// True for a reserve that has never been saved even when nothing was edited, so a new
        /// reserve is always validated on back navigation.
        /// </summary>
        public bool CanBeChecked => IsNewReserve || HasChanged;

        public MutexAsyncCommand CancelCommand { get; protected set; }

        public MutexAsyncCommand ValidateCommand { get; protected set; }

        public MutexAsyncCommand ValidateAndCreateNextCommand { get; protected set; }

        public MutexAsyncCommand DeleteCommand { get; protected set; }
        public MutexAsyncCommand SendRelanceCommand { get; set; }

        /// <summary>
        /// The helper is rebuilt by InitNewForm for each reserve, so this getter returns the
        /// command of the reserve currently shown.
        /// </summary>
        public Command OpenPlanInfosCommand => _planInfoCommandHelper.Command;

        public MutexAsyncCommand EditNextReserveCommand { get; set; }

        public MutexAsyncCommand EditPreviousReserveCommand { get; set; }

        public MutexAsyncCommand EditSpecificReserveCommand { get; set; }

        public MutexAsyncCommand<Report> ExportReserveReportCommand { get; set; }


        #endregion

        #region Contructor

        /// <summary>
        /// The reserve edition view model constructor
        /// </summary>
        /// <param name="reserveVM">The view model of the reserve to edit</param>
        /// <param name="reserveAccessService">The reserve access service</param>
        public ReserveFormViewModel(ReserveEditionViewModelBase reserveVM, IReserveAccessService reserveAccessService, DocumentEditionSequenceManager sequenceManager = null) : base(true)
        {
            // Both handlers are created before InitNewForm because InitNewForm subscribes them to
            // the description tab.
            _reserveAccessService = reserveAccessService;
            _descriptionVMFormValuesChangedHandler = new WeakEventHandler<EventArgs>(ReserveValuesChanged);
            _descriptionVMIsAnnotatingChangedHandler = new WeakEventHandler<EventArgs>(DescriptionVM_IsAnnotatingChanged);

            InitNewForm(reserveVM);

            // Commands are created after InitNewForm; ClientSelectedCommand is the exception,
            // built inside InitNewForm and only for OBVOBEX OPR reserves.
            ReserveSequenceManager = sequenceManager ?? new DocumentEditionSequenceManager(new List<DocumentBase>());

            ValidateCommand = new MutexAsyncCommand(() => ValidateFormPageAsync(false));
            CancelCommand = new MutexAsyncCommand(CancelFormPageAsync);
            DescriptionSelectedCommand = new MutexAsyncCommand(LoadDescriptionAsync);
            HistorySelectedCommand = new MutexAsyncCommand(LoadHistoryAsync);
            SubcontractorSelectedCommand = new MutexAsyncCommand(LoadSubontractorAsync);
            CounterDefectSelectedCommand = new MutexAsyncCommand(LoadCounterDefectAsync);
            CommentsSelectedCommand = new MutexAsyncCommand(LoadCommentsAsync);
            // These can-execute lambdas read _reserve at evaluation time, so
            // LaunchEditionForReserveAsync calls ChangeCanExecute on them after switching
            // reserves.
            EditPreviousReserveCommand = new MutexAsyncCommand(EditPreviousReserveAsync, () => ReserveSequenceManager.HasPreviousDocument(_reserve));
            EditNextReserveCommand = new MutexAsyncCommand(EditNextReserveAsync, () => ReserveSequenceManager.HasNextDocument(_reserve));
            EditSpecificReserveCommand = new MutexAsyncCommand<ReserveItemViewModel>(EditSpecificReserveAsync);
            ValidateAndCreateNextCommand = new MutexAsyncCommand(() => ValidateFormPageAsync(true), CanCreateNext);
            DeleteCommand = new MutexAsyncCommand(DeleteAsync, () => IsDeletable);
            // RelancesVM is replaced for each reserve, and CanSendRelance is set in LoadVMAsync,
            // which then refreshes this command.
            SendRelanceCommand = new MutexAsyncCommand(SendRelanceAsync, () => CanEdit && RelancesVM.CanSendRelance);

            // ExportHelper decides availability and receives this view model as the
            // IExportContext, which leads back to GetExportContext.
            ExportReserveReportCommand = new MutexAsyncCommand<Report>(LaunchReserveExportAsync, r => ExportHelper.CanExportReport(r, this));
        }

        #endregion

        #region Methods

        protected async Task LaunchReserveExportAsync(Report report)
        {
            // Export runs straight away only for a saved, unedited reserve with an ActionFlag of
            // 0. Otherwise the user is asked to confirm, and a null Confirmation counts as a
            // refusal. Example: HasChanged is true, so CanBeChecked is true and the dialog
            // appears; declining skips the export.
            bool shouldNotExport = (CanBeChecked || _reserve.IsNew()) || _reserve.ActionFlag != 0;
            bool confirmExport = !shouldNotExport;
            if (!confirmExport)
            {
                MessageResult confirmationResult = await MessagerServices.ConfirmAsync(title: Wording.Skeleton.confirm, message: Wording.Business.confirmFicheFromNotUpToDateDefect);
                confirmExport = confirmationResult.Confirmation ?? false;
            }
            if (confirmExport)
            {
                await ExportHelper.LaunchReservesExportProcessAsync(report, ReportRequestSource.Defect, this);
            }
        }

        /// <summary>
        /// Passed as a delegate into the export context: only the FicheReserve report, and never
        /// for a reserve of the GDC module. Overridable by derived form view models.
        /// </summary>
        protected virtual bool CanExportReservesReport(Report report)
            => report == Report.FicheReserve
               && _reserve.GetModule() != ApplicationModule.GDC;

        /// <summary>
        /// The report argument is not used here. The as cast gives null when the access service is
        /// not a ReserveAccessServiceBase.
        /// </summary>
        public ExportContextBase GetExportContext(Report report)
            => new ReserveExportContext(_reserveAccessService as ReserveAccessServiceBase, _site, _reserve, CanExportReservesReport);

        private Task EditSpecificReserveAsync(ReserveItemViewModel reserveVM)
        {
            return LaunchEditionForReserveAsync(reserveVM.Model);
        }

        private Task EditNextReserveAsync()
        {
            // The as cast gives null when the next document is not a ReserveModelBase.
            DocumentBase nextReserve = ReserveSequenceManager.GetNextDocument(_reserve);
            return LaunchEditionForReserveAsync(nextReserve as ReserveModelBase);
        }

        private Task EditPreviousReserveAsync()
        {
            DocumentBase previousReserve = ReserveSequenceManager.GetPreviousDocument(_reserve);
            return LaunchEditionForReserveAsync(previousReserve as ReserveModelBase);
        }

        /// <summary>
        /// Pending edits are validated first. If validation fails, the page stays on the current
        /// reserve and only IsLoading is reset. The returned action is not used here, but the
        /// validation has already appended its item to ActionsLocalHistory.
        /// </summary>
        private async Task LaunchEditionForReserveAsync(ReserveModelBase reserve)
        {
            IsLoading = true;

            (bool success, DocumentAction action) = HasChanged ? await ValidateCurrentFormAsync(false) : (true, DocumentAction.None);

            if (success)
            {
                // Unsubscribes the current tabs before InitNewForm replaces them. Without this,
                // the old description tab would still hold the shared form-values handler and keep
                // updating HasChanged.
                await UnloadAsync();
                InitNewForm(GetNewEditionVM(reserve));
                await InitAsync(null);
                EditedReserveChanged?.Invoke(this, null);
                // The tab properties have non-notifying setters, so each replaced tab, plus the
                // Title and Subtitle that read DescriptionVM, is raised here for the bindings to
                // pick up the new instances.
                OnPropertyChanged(nameof(DescriptionVM));
                OnPropertyChanged(nameof(SubcontractorVM));
                OnPropertyChanged(nameof(HistoryVM));
                OnPropertyChanged(nameof(ContreReserveVM));
                OnPropertyChanged(nameof(CommentsVM));
                OnPropertyChanged(nameof(ClientReserveVM));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
                // Recomputed from the new tabs, because HasChanged would otherwise keep the
                // previous reserve's value.
                HasChanged = await GetHasChangedState();
                ValidateAndCreateNextCommand?.ChangeCanExecute();
                DeleteCommand?.ChangeCanExecute();
                SendRelanceCommand?.ChangeCanExecute();
                EditPreviousReserveCommand?.ChangeCanExecute();
                EditNextReserveCommand?.ChangeCanExecute();
            }

            IsLoading = false;
        }

        /// <summary>
        /// Mirrors UnsubscribeEvent after the base unload. The client and counter-defect tabs exist
        /// only for some reserves, hence the null checks.
        /// </summary>
        protected override async Task UnloadAsync()
        {
            await base.UnloadAsync();

            //Unsubscribe event
            DescriptionVM.FormValuesChanged -= _descriptionVMFormValuesChangedHandler.Handler;
            DescriptionVM.IsAnnotatingChanged -= _descriptionVMIsAnnotatingChangedHandler.Handler;
            HistoryVM.RelanceRemoved -= _historyVMRelanceRemovedHandler.Handler;
            RelancesVM.RelanceAdded -= _relanceVMRelanceAddedHandler.Handler;
            CommentsVM.CommentsChanged -= _commentVMCommentsChangedHandler.Handler;
            if (ClientReserveVM != null)
            {
                ClientReserveVM.ValuesChanged -= _reserveVMValuesChangedHandler.Handler;
            }
            if (ContreReserveVM != null)
            {
                ContreReserveVM.ValuesChanged -= _reserveVMValuesChangedHandler.Handler;
            }
        }

        /// <summary>
        /// Uses the reserve's Accept with a resolver to pick the edition view model matching the
        /// reserve's concrete type; overridable to supply another resolver.
        /// </summary>
        protected virtual ReserveEditionViewModelBase GetNewEditionVM(ReserveModelBase reserve)
        {
            return reserve.Accept(new ReserveEditionViewModelResolver(_reserveAccessService));
        }

        public override Task IsPoppingAsync()
        {
            EditedReserveChanged -= EditedReserveHandler.Handler;
            return base.IsPoppingAsync();
        }

        #region Command methods

        /// <summary>
        /// Send all relances and close all popups.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task SendRelanceAsync()
        {
            // Sends through the relances tab, then closes every open popup, showing the loading
            // state for the whole operation.
            IsLoading = true;
            await RelancesVM.SendRelanceAsync();
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            IsLoading = false;
        }

        #endregion

        #region Event Controler

        /// <summary>
        /// Mirrors the annotating state into IsLoading only once the description has loaded, so a
        /// change during the initial load cannot reset the loading state set by
        /// LoadDescriptionAsync.
        /// </summary>
        private void DescriptionVM_IsAnnotatingChanged(object sender, EventArgs e)
        {
            if (DescriptionVM.IsLoaded)
            {
                IsLoading = DescriptionVM.IsAnnotating;
            }
        }

        private void ReserveCommentsChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        /// <summary>
        /// Passed to RelancesViewModel as a callback; it sets HasChanged directly instead of
        /// recomputing it from the tabs.
        /// </summary>
        private void ReserveChangeConfirmed()
        {
            HasChanged = true;
        }

        #endregion

        /// <summary>
        /// Gets the current reserve action item associates to this instance
        /// </summary>
        /// <param name="action">The action to apply on this reserve</param>
        /// <returns>The action item associated to this view model</returns>
        protected virtual async Task<ReserveActionItem> GetCurrentReserveActionItem(DocumentAction action)
        {
            // The item type is chosen from OriginalModel. An OPR reserve carries its plan id. A
            // GDC reserve carries its property id, a positionable item and the old PTC and piece
            // ids. Any other combination yields null.
            if (DescriptionVM.OriginalModel is ReserveOprModel reserveOPR)
            {
                ReserveActionItem currentAction = new ReserveActionItem(DescriptionVM.OriginalModel, reserveOPR.IdPlan, action);
                return currentAction;
            }
            else if (DescriptionVM.OriginalModel is ReserveGdcModel reserveGdcModel && DescriptionVM is ReserveGdcEditionViewModel reserveDescVM)
            {
                if (action.HasFlag(DocumentAction.AddNext))
                {
                    PositionnableItemModel item;

                    // For AddNext, when the form was opened from a plan, the item is read from the
                    // database by reserve id and that plan id; otherwise the item the form planned
                    // to create is used.
                    if (DescriptionVM.FromPlanId != null)
                    {
                        item = await Database.Accessors.ReservesAccessor.GetPoiByReserveAndPlanAsync(reserveGdcModel.Id, DescriptionVM.FromPlanId);
                    }
                    else
                    {
                        item = reserveDescVM.ToCreatePoi;
                    }
                    ReserveActionItem currentAction = new ReserveGdcActionItem(reserveGdcModel, reserveGdcModel.IdBien, item, reserveDescVM.OldPTCId, reserveDescVM.OldPieceId, action);
                    return currentAction;
                }

                ReserveActionItem normalAction = new ReserveGdcActionItem(reserveGdcModel, reserveGdcModel.IdBien, reserveDescVM.ToCreatePoi, reserveDescVM.OldPTCId, reserveDescVM.OldPieceId, action);
                return normalAction;
            }

            ReserveActionItem secureAction = null;
            return secureAction;
        }

        /// <summary>
        /// Init the current view model with a new reserve edition view model
        /// </summary>
        /// <param name="reserveVM">The view model to init</param>
        protected virtual void InitNewForm(ReserveEditionViewModelBase reserveVM)
        {
            // Order matters: RelancesVM must exist before the history handlers below are built
            // from its methods, and _reserve feeds every tab constructor.
            _reserve = reserveVM.Model;
            // Only a ReserveEditionViewModel can mark the reserve as new; any other edition view
            // model is treated as an existing reserve.
            IsNewReserve = reserveVM is ReserveEditionViewModel reserveEditionVM && reserveEditionVM.IsNewReserve;
            IsObvobex = ReserveExtensions.GetModule(reserveVM.Model).Equals(ApplicationModule.OBVOBEX);
            RelancesVM = new RelancesViewModel(_reserve, ReserveChangeConfirmed);
            DescriptionVM = reserveVM;

            DescriptionVM.FormValuesChanged += _descriptionVMFormValuesChangedHandler.Handler;
            DescriptionVM.IsAnnotatingChanged += _descriptionVMIsAnnotatingChangedHandler.Handler;
            // One handler instance is shared by the counter-defect and client tabs and runs the
            // same recompute as description edits.
            _reserveVMValuesChangedHandler = new WeakEventHandler<EventArgs>(ReserveValuesChanged);

            HistoryVM = new HistoryTabViewModel(_reserve, openReserveAction: r => OpenSubReserveAsync(r), canEdit: () => IsEditable);
            // Cross-wiring between tabs: a relance removed in history is forwarded to RelancesVM,
            // and a relance added in RelancesVM is forwarded to history.
            _historyVMRelanceRemovedHandler = new WeakEventHandler<EventArgs>(RelancesVM.RelanceRemoved);
            _relanceVMRelanceAddedHandler = new WeakEventHandler<EventArgs>(HistoryVM.RelanceAdded);
            HistoryVM.RelanceRemoved += _historyVMRelanceRemovedHandler.Handler;
            RelancesVM.RelanceAdded += _relanceVMRelanceAddedHandler.Handler;
            SubcontractorVM = new SubcontractorTabViewModel(DescriptionVM);
            CommentsVM = new CommentsTabViewModel(_reserve.Root, _reserve, _reserveAccessService.ModuleContext);
            _commentVMCommentsChangedHandler = new WeakEventHandler<EventArgs>(ReserveCommentsChanged);
            CommentsVM.CommentsChanged += _commentVMCommentsChangedHandler.Handler;

            // The counter-defect and client tabs exist only for OBVOBEX OPR defects. Elsewhere they
            // are null, which is why every use of them is null-checked.
            if (IsObvobex && _reserve is ReserveOprModel reserveOPR)
            {
                ContreReserveVM = new ContreReserveTabViewModel(reserveOPR, _reserveAccessService.ModuleContext);
                ContreReserveVM.ValuesChanged += _reserveVMValuesChangedHandler.Handler;

                ClientReserveVM = new ClientReserveTabViewModel(reserveOPR, DescriptionVM, _reserveAccessService);
                ClientReserveVM.ValuesChanged += _reserveVMValuesChangedHandler.Handler;
                ClientSelectedCommand = new MutexAsyncCommand(LoadClientAsync);
            }

            // The action captures the reserveVM passed here. Can-execute requires the reserve's
            // module to be enabled for its site and a plan to exist. The helper evaluates this
            // asynchronously when LoadVMAsync calls LoadCanExecute.
            _planInfoCommandHelper = new AsyncCanExecuteCommandHelper(async () =>
            {
                IsLoading = true;

                await PlanHelper.NavigateToPlanInformationsAsync(reserveVM.Plan, _reserveAccessService);

                IsLoading = false;
            }, async () => await _reserve.GetModule().IsEnabledAsync(await _reserve.GetRootAsync()) && reserveVM.Plan != null);
        }

        /// <summary>
        /// async void because it is an event handler. It recomputes HasChanged across the tabs
        /// instead of simply setting it, so undoing an edit can clear the flag.
        /// </summary>
        protected async void ReserveValuesChanged(object sender, EventArgs e)
        {
            HasChanged = await GetHasChangedState();
        }

        /// <summary>
        /// Return if the current state of the form has been changed
        /// </summary>
        /// <returns>A task returning a bool indicating if the current state of the form has been changed</returns>
        protected virtual async Task<bool> GetHasChangedState()
        {
            // Evaluated in order with short-circuiting: the description's async check runs only if
            // comments are unchanged. A missing client tab counts as unchanged. Subcontractor,
            // history and counter-defect state are not consulted here.
            bool commentHasChanged = CommentsVM.HasChanged;
            return commentHasChanged
                || await DescriptionVM.HasChanged()
                || RelancesVM.HasChanged
                || ClientReserveVM?.HasChanged == true;
        }

        /// <summary>
        /// Determines if the current element can create a next one
        /// </summary>
        /// <returns>A bool indicating if the current element can create a next one</returns>
        protected bool CanCreateNext()
        {
            // Creating a next reserve is allowed only for an editable reserve whose current state
            // is neither STATE_LIVRE nor STATE_CLOS.
            return _reserve.State != ReserveModelBase.STATE_LIVRE && _reserve.State != ReserveModelBase.STATE_CLOS && IsEditable;
        }

        private async Task LoadCounterDefectAsync()
        {
            // Each tab loads once, the first time it is selected; later selections do nothing.
            // ContreReserveVM and ClientReserveVM are null outside OBVOBEX OPR reserves, so these
            // commands must only be bound for those reserves.
            if (!ContreReserveVM.IsLoaded)
            {
                IsLoading = true;

                await ContreReserveVM.LoadVMAsync();
                ContreReserveVM.IsLoaded = true;

                IsLoading = false;
            }
        }

        private async Task LoadSubontractorAsync()
        {
            if (!SubcontractorVM.IsLoaded)
            {
                IsLoading = true;

                await SubcontractorVM.LoadVMAsync();
                SubcontractorVM.IsLoaded = true;

                IsLoading = false;
            }
        }

        private async Task LoadHistoryAsync()
        {
            if (!HistoryVM.IsLoaded)
            {
                IsLoading = true;

                await HistoryVM.LoadVMAsync();
                HistoryVM.IsLoaded = true;

                IsLoading = false;
            }
            else
            {
                // An already loaded history tab only refreshes its avatars when selected again.
                HistoryVM.LoadAvatars();
            }
        }

        private async Task LoadCommentsAsync()
        {
            if (!CommentsVM.IsLoaded)
            {
                IsLoading = true;
                await CommentsVM.LoadVMAsync();
                CommentsVM.IsLoaded = true;
                IsLoading = false;
            }
            else
            {
                CommentsVM.LoadAvatars();
            }
        }

        private async Task LoadClientAsync()
        {
            if (!ClientReserveVM.IsLoaded)
            {
                IsLoading = true;

                await ClientReserveVM.LoadVMAsync();
                ClientReserveVM.IsLoaded = true;

                IsLoading = false;
            }
        }

        /// <summary>
        /// Also run by LoadVMAsync, since the description is the tab shown by default.
        /// </summary>
        protected async Task LoadDescriptionAsync()
        {
            if (!DescriptionVM.IsLoaded)
            {
                IsLoading = true;

                await DescriptionVM.InitAsync(null);
                DescriptionVM.IsLoaded = true;

                IsLoading = false;
            }
        }

        /// <summary>
        /// Initialize specific view model part
        /// </summary>
        /// <param name="initData">Initialization data</param>
        /// <param name="ct">The associated cancellation token.</param>
        /// <returns>An awaitable task</returns>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // _site is read first because export contexts built by GetExportContext use it.
            _site = await _reserve.GetRootAsync();

            //Load default tab (type or description)
            await LoadDescriptionAsync();

            await _planInfoCommandHelper.LoadCanExecute();
            OpenPlanInfosCommand.ChangeCanExecute();

            ApplicationModule module = DescriptionVM.Model.GetModule();

            SiteModel site = await DescriptionVM.Model.GetRootAsync();

            IsEditable = await DescriptionVM.Model.CanEditReserveAsync(site, module, _reserveAccessService.ModuleContext);
            // A new reserve is never deletable. CanRemoveReserveAsync is awaited only when the
            // reserve is editable and not new.
            IsDeletable = IsEditable && !IsNewReserve && await DescriptionVM.Model.CanRemoveReserveAsync(site, module, _reserveAccessService.ModuleContext);

            SerializedSiteStates siteStatesHelper = await SerializedSiteStates.GetInstanceAsync();
            // Relances can be sent only when a last synchronisation version is recorded for the
            // reserve's root site.
            RelancesVM.CanSendRelance = siteStatesHelper.GetLastSynchroVersion(_reserve.IdRoot) != null;
            SendRelanceCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Unsubscribe all specific event handler
        /// </summary>
        protected virtual void UnsubscribeEvent()
        {
            // Removes the same subscriptions as UnloadAsync, without running the base unload.
            DescriptionVM.FormValuesChanged -= _descriptionVMFormValuesChangedHandler.Handler;
            DescriptionVM.IsAnnotatingChanged -= _descriptionVMIsAnnotatingChangedHandler.Handler;
            HistoryVM.RelanceRemoved -= _historyVMRelanceRemovedHandler.Handler;
            RelancesVM.RelanceAdded -= _relanceVMRelanceAddedHandler.Handler;
            CommentsVM.CommentsChanged -= _commentVMCommentsChangedHandler.Handler;
            if (ClientReserveVM != null)
            {
                ClientReserveVM.ValuesChanged -= _reserveVMValuesChangedHandler.Handler;
            }
            if (ContreReserveVM != null)
            {
                ContreReserveVM.ValuesChanged -= _reserveVMValuesChangedHandler.Handler;
            }
        }

        /// <summary>
        /// Validate the current reserve state
        /// </summary>
        /// <param name="createNext">If the reserve must be clone</param>
        /// <returns>A task</returns>
        protected virtual async Task<(bool success, DocumentAction action)> ValidateCurrentFormAsync(bool createNext)
        {
            bool success = false;
            // These comparisons of OriginalModel against the edited Model are taken before
            // validation. Example: a reserve whose state moves from any other state to STATE_LIVRE
            // sets stateToCorrectedOrAborted, which adds both RefreshNext and
            // RefreshPendingArrows.
            bool stateModified = DescriptionVM.OriginalModel.State != DescriptionVM.Model.State;
            bool previousReserveModified = DescriptionVM.OriginalModel.PreviousReserveId != DescriptionVM.Model.PreviousReserveId;
            bool stateToCorrectedOrAborted = DescriptionVM.OriginalModel.State != ReserveModelBase.STATE_LIVRE && DescriptionVM.OriginalModel.State != ReserveModelBase.STATE_CLOS
                && (DescriptionVM.Model.State == ReserveModelBase.STATE_LIVRE || DescriptionVM.Model.State == ReserveModelBase.STATE_CLOS);
            bool stateFromCorrectedOrAborted = (DescriptionVM.OriginalModel.State == ReserveModelBase.STATE_LIVRE || DescriptionVM.OriginalModel.State == ReserveModelBase.STATE_CLOS)
                && DescriptionVM.Model.State != ReserveModelBase.STATE_LIVRE && DescriptionVM.Model.State != ReserveModelBase.STATE_CLOS;
            bool mustRefreshNextDefects = stateToCorrectedOrAborted || stateFromCorrectedOrAborted;
            DocumentAction reserveAction = DocumentAction.None;

            // When the description fails validation, comments and client are not validated,
            // nothing is logged, and the method returns false with DocumentAction.None.
            if (await DescriptionVM.ValidateAsync())
            {
                await CommentsVM.ValidateAsync();

                if (ClientReserveVM != null)
                {
                    await ClientReserveVM.ValidateAsync();
                }

                // Flags are combined. Example: a new, edited reserve validated with createNext
                // gives Added | Modified | AddNext, plus the refresh flags when state or previous
                // reserve changed.
                reserveAction |= IsNewReserve ? DocumentAction.Added : DocumentAction.None;
                reserveAction |= HasChanged ? DocumentAction.Modified : DocumentAction.None;
                reserveAction = createNext ? reserveAction | DocumentAction.AddNext : reserveAction;
                reserveAction = mustRefreshNextDefects ? reserveAction | DocumentAction.RefreshNext : reserveAction;
                reserveAction |= stateModified || previousReserveModified ? DocumentAction.RefreshPendingArrows : DocumentAction.None;
                if (HasChanged)
                {
                    SegmentAnalyticsService.TrackAction(TrackingAction.UpdateDefect);
                }
                if (createNext)
                {
                    SegmentAnalyticsService.TrackAction(TrackingAction.CreateNextDefect);
                }

                // Recorded in the shared static history, which GoBack later passes to the previous
                // page.
                ActionsLocalHistory.Add(await GetCurrentReserveActionItem(reserveAction));
                success = true;
            }

            return (success, reserveAction);
        }

        /// <summary>
        /// Cancel the current reserve state
        /// </summary>
        /// <returns>A task</returns>
        protected virtual async Task<bool> CancelFormPageAsync()
        {
            // Three cases. A new reserve asks to confirm cancelling the creation. A changed
            // reserve asks to confirm discarding the edits. An unchanged one goes back at once.
            // Declining a prompt leaves the page open and returns false.
            IsLoading = true;
            bool result = false;

            bool hasNavigated = false;
            if (IsNewReserve)
            {
                result = await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.cancelNavFormCancelCreationTitle, Wording.Skeleton.cancelNavFormCancelCreation, Wording.Skeleton.yes, Wording.Skeleton.no);
            }
            else if (await GetHasChangedState())
            {
                result = await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.cancelNavFormCancelModifTitle, Wording.Skeleton.cancelNavFormCancelModif, Wording.Skeleton.yes, Wording.Skeleton.no);
            }
            else
            {
                await GoBack(DocumentAction.Cancelled);
                hasNavigated = true;
            }

            if (result)
            {
                // Cancelling a new reserve gives its number back when the access service supports
                // creation; the plan id may be null for a reserve without a plan.
                if (IsNewReserve && _reserveAccessService is IReserveCreateService iCreateService)
                {
                    await iCreateService.DecrementCurrentNumberAsync(await DescriptionVM.Model.GetRootAsync(), DescriptionVM.Plan?.Id);
                }

                await DescriptionVM.CancelAsync();
                if (ClientReserveVM != null)
                {
                    await ClientReserveVM.CancelAsync();
                }

                await GoBack(DocumentAction.Cancelled);
                hasNavigated = true;
            }
            IsLoading = false;
            return hasNavigated;
        }

        /// <summary>
        /// Validate the current reserve state
        /// </summary>
        /// <param name="createNext">If the reserve must be clone</param>
        /// <returns>A task</returns>
        public async Task<bool> ValidateFormPageAsync(bool createNext)
        {
            // On success GoBack is called with no action, so only the items already recorded by
            // validation are passed back. On failure the page stays open.
            IsLoading = true;

            (bool success, DocumentAction action) = await ValidateCurrentFormAsync(createNext);

            if (success)
            {
                await GoBack();
            }

            IsLoading = false;
            return success;
        }

        /// <summary>
        /// Delete current reserve
        /// </summary>
        /// <returns>A task</returns>
        protected async Task DeleteAsync()
        {
            IsLoading = true;

            // The prompt shows the reserve number; refusing it does nothing apart from resetting
            // IsLoading.
            bool result = await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.removeReserveTitle, string.Format(Wording.Skeleton.removeFormMsg, DescriptionVM.Model.Number), Wording.Skeleton.ok, Wording.Skeleton.cancel);
            if (result)
            {
                SegmentAnalyticsService.TrackAction(TrackingAction.DeleteDefect);
                await RemoveReserveAsync();
                await GoBack(DocumentAction.Deleted);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Delete the reserve
        /// </summary>
        /// <returns>A task</returns>
        protected async Task RemoveReserveAsync()
        {
            // Deletes OriginalModel, not the edited Model, and then its comments document when one
            // exists.
            await DescriptionVM.OriginalModel.DeleteAsync();
            await DescriptionVM.OriginalModel.SaveForRemove();

            // Remove the comments of the reserve
            ReserveComments comments = await DescriptionVM.OriginalModel.GetReserveCommentsAsync();
            if (comments != null)
            {
                await comments.DeleteAsync();
                await comments.SaveForRemove();
            }
        }

        /// <summary>
        /// Go Back to the page navigation
        /// </summary>
        /// <returns>A task</returns>
        protected async Task GoBack(DocumentAction action = DocumentAction.None)
        {
            // With an action, a new list holding the extra item is built, so the static list does
            // not receive that item.
            List<ReserveActionItem> actions = ActionsLocalHistory;
            if (action != DocumentAction.None)
            {
                ReserveActionItem currentAction = await GetCurrentReserveActionItem(action);
                actions = actions.Append(currentAction).ToList();
            }

            var navigationParameter = new ReserveActionParameter(actions);
            // Subcontractor users get a synchronisation suggestion only on a plain back
            // navigation, which is the validation path.
            if (Session.CurrentUser.IsSubcontractor() && action == DocumentAction.None)
            {
                navigationParameter.NotificationInfos = new NotificationInfos(Wording.Skeleton.subcontractorSynchroSuggestion, NotificationMode.Info);
            }

            await AppViewModel.Instance.NavigateBackAsync(navigationParameter);
            ActionsLocalHistory.Clear();
        }

        /// <summary>
        /// Subcontractor users get the subcontractor page only when the resolver yields a
        /// subcontractor edition view model. Other users get a new form page built without a
        /// sequence manager, so previous/next have no documents there.
        /// </summary>
        public async Task OpenSubReserveAsync(ReserveModelBase reserve)
        {
            PageSkeleton page = null;
            if (Session.CurrentUser.IsSubcontractor() && _reserveAccessService is ReserveAccessServiceBase accessService)
            {
                ReserveEditionViewModelBase vm = reserve.Accept(new ReserveEditionSubcontractorViewModelResolver(accessService));
                if (vm is ReserveEditionSubcontractorViewModel subVM)
                {
                    page = new ReserveFormPageSubcontractor(new SubcontractorReserveFormViewModel(subVM, accessService));
                }
            }
            else
            {
                page = new ReserveFormPage(new ReserveFormViewModel(reserve.Accept(new ReserveEditionViewModelResolver(_reserveAccessService)), _reserveAccessService));
            }
            await AppViewModel.Instance.NavigateAsync(page, true);
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // A new or changed form is validated and stays open if validation fails. Otherwise the
            // cancel path runs, and that path goes straight back when GetHasChangedState also
            // reports no change.
            if (IsNewReserve || HasChanged)
            {
                return await ValidateFormPageAsync(false);
            }

            return await CancelFormPageAsync();
        }

        public override async Task NavigateBackPhysicallyAsync()
        {
            // A physical back always takes the cancel path, which prompts before discarding a new
            // or changed reserve.
            await CancelFormPageAsync();
        }
        #endregion
    }
}
