/*
 * Drives a plan screen that shows reserves both placed on a PDF plan and held off-plan, and
 * handles creating, copying, moving and opening them. On first load LoadVMAsync reads permissions
 * and the copy cache, then PreLoadReserves fetches every reserve and splits it into private
 * on-plan and off-plan lists, and DisplayElementsAsync copies those lists into the observable
 * collections bound to the view. Each later change updates both the private list and its
 * observable counterpart, and ReverseLoadVMAsync replays the add, delete, modify and follow-up
 * actions that other pages or local creation return. The flags IsInAddMode and IsInMeasureMode,
 * together with whichever PlanTappedCommand is currently installed, decide what a tap on the plan
 * does. Export availability is computed from the plan, the reserves and the site's assignments and
 * feeds ExportReportCommand.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Modules;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.NoteImport;
using System;
using System.Linq;
using BatMobile.Site.Plan.Mesure;
using BatMobile.Site.Plan.PendingArrows;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Site.Reserve.Position;
using MoreLinq;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.Site.Reserve.OPR;
using System.Windows.Input;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.Reserve.History;
using BatMobile.SkeletonImpl.Users;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Plan
{
    public class PlanViewModel : PlanViewModelBase, BatMobile.Export.IExportContext
    {
        /// <summary>
        /// Backs OpenPlanInfosCommand. Its can-execute result comes from an asynchronous
        /// OBVOBEX-enabled check on the site, which is evaluated once in LoadVMAsync through
        /// LoadCanExecute.
        /// </summary>
        private readonly AsyncCanExecuteCommandHelper _planInfoCommandHelper;

        /// <summary>
        /// Set together with _isPslaItem by ComputeExportConditionsAsync and read by
        /// CanExportReservesReport to choose which reception reports are offered.
        /// </summary>
        private bool _isSharedAreasItem = false;
        private bool _addModeVisible = true;
        private bool _isPslaItem = false;
        private bool _isReservesLongPressed;
        /// <summary>
        /// Can-execute state of OffPlanCommand. It is true while creating a new reserve and false
        /// while an existing off-plan reserve is being placed on the plan.
        /// </summary>
        private bool _isOffPlanEnabled;
        private bool _canMovePlan;
        /// <summary>
        /// True only when at least one site provider has a company and both the lot and company
        /// legacy fields are enabled. It gates the PVReceptionLot report.
        /// </summary>
        private bool _hasAnyValidIntervenant = false;

        private CachedReservesViewModel _reservesCache;

        /// <summary>
        /// Guard that stops a second action sheet from opening while one is still awaiting the
        /// user. It is reset once the chosen command has been started, not after that command
        /// finishes.
        /// </summary>
        private bool _isSheetOpen;

        /// <summary>
        /// Handler wrappers are created once in the constructor so that the same Handler delegate
        /// is used both to subscribe and to unsubscribe.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _localizedReserveCollectionChangedHandler;
        private WeakEventHandler<EventArgs> _reserveItemViewModelMovedHandler;

        /// <summary>
        /// Reserve whose Moved event was subscribed by the last long press. CancelDragAndDrop
        /// unsubscribes it.
        /// </summary>
        private ReserveItemViewModel _currentReserveItemViewModel;

        private bool _isInAddMode;
        private bool _isInMeasureMode;

        protected IReserveCreateService _reserveAccessService;
        /// <summary>
        /// Full set of loaded reserves that have a plan position. LocalizedReserves holds only the
        /// subset that is displayed, which can be smaller once filters apply in ReverseLoadVMAsync.
        /// </summary>
        protected List<ReserveItemViewModel> _localizedReserves;
        protected List<ReserveItemViewModel> _offplanReserves;
        /// <summary>
        /// Sequence used for form navigation and export. UpdateSequenceListAsync filters, searches
        /// and sorts it in place, so it can hold fewer items than the two positional lists.
        /// </summary>
        protected List<ReserveItemViewModel> _reserves;
        /// <summary>
        /// Note chosen in PickNoteAsync. It is consumed by CreateReserveAsync and
        /// LaunchFullCreation and cleared whenever CreationWizardOpened is set to false.
        /// </summary>
        protected NoteWebViewDto _importedNote;
        protected ReserveQuickEditionViewModel _resQuickEditionVM;
        protected bool _creationWizardOpened;

        /// <summary>
        /// Photo gallery popup bound to the current ResQuickEditionVM. It is rebuilt each time the
        /// quick creation wizard opens and shown by AddQuickPhotoAsync.
        /// </summary>
        public ReserveQuickEditionGalery _resPJPopup;

        /// <summary>
        /// Measure mode hides the add button and blocks plan switching and note picking, so the
        /// setter raises those dependent properties and re-evaluates those commands.
        /// </summary>
        public virtual bool IsInMeasureMode
        {
            get => _isInMeasureMode;
            set
            {
                _isInMeasureMode = value;
                OnPropertyChanged(nameof(IsInMeasureMode));
                OnPropertyChanged(nameof(ShowAddButton));
                OnPropertyChanged(nameof(ShowFocus));
                SwitchToNextPlanCommand.ChangeCanExecute();
                SwitchToPreviousPlanCommand.ChangeCanExecute();
                PickNoteCommand.ChangeCanExecute();
            }
        }
        
        public bool IsPdfLoaded
        {
            // Backed by _isPDFLoaded, which is declared in the base class.
            get => _isPDFLoaded;
            set
            {
                _isPDFLoaded = value;
                OnPropertyChanged(nameof(IsPdfLoaded));
            }
        }
        
        /// <summary>
        /// Plan errors disable creation, so both creation commands are re-evaluated. The
        /// null-conditional calls keep the setter from throwing when the commands are not assigned
        /// yet.
        /// </summary>
        public override bool PlanError
        {
            get => base.PlanError;
            set
            {
                base.PlanError = value;
                AddReserveCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
            }
        }

        public bool IsReservesLongPressed
        {
            get => _isReservesLongPressed;
            set 
            {
                _isReservesLongPressed = value; 
                OnPropertyChanged(nameof(IsReservesLongPressed));
            }
        }
        
        /// <summary>
        /// Many properties and commands derive from this flag, IsEditionEnabled and ShowAddButton
        /// among them. The setter therefore raises each of them and re-evaluates the creation and
        /// long-tap commands.
        /// </summary>
        public bool IsInAddMode
        {
            get => _isInAddMode;
            set
            {
                _isInAddMode = value;
                OnPropertyChanged(nameof(IsInAddMode));
                OnPropertyChanged(nameof(ShowAddButton));
                OnPropertyChanged(nameof(ShowAddButtons));
                OnPropertyChanged(nameof(IsEditionEnabled));
                OnPropertyChanged(nameof(ShowFocus));
                AddReserveCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
                LongTapPositionActionsCommand?.ChangeCanExecute();
            }
        }
        
        public bool ShowFocus => IsInAddMode || IsInMeasureMode;

        public bool CanMovePlan
        {
            get => _canMovePlan;
            set
            {
                _canMovePlan = value;
                OnPropertyChanged(nameof(CanMovePlan));
            }
        }

        /// <summary>
        /// For example, with CanProfilEdit true and neither mode active this is true. Entering add
        /// mode makes it false, which also disables PickNoteCommand.
        /// </summary>
        public bool ShowAddButton => CanProfilEdit && !IsInAddMode && !IsInMeasureMode;
        /// <summary>
        /// The button row appears only in add mode, and only when the user has not collapsed it
        /// with OpenCloseMessageCommand.
        /// </summary>
        public bool ShowAddButtons => IsInAddMode && AddModeButtonsVisible;

        public override bool CanProfilEdit
        {
            get => base.CanProfilEdit;
            set
            {
                base.CanProfilEdit = value;
                AddReserveCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
                OnPropertyChanged(nameof(ShowAddButton));
            }
        }

        /// <summary>
        /// Editing is disabled while in add mode. Because AddReserveCommand uses this as its
        /// can-execute, pressing add again during add mode does nothing.
        /// </summary>
        public override bool IsEditionEnabled => base.IsEditionEnabled && !IsInAddMode;

        public override bool IsLoading
        {
            get => base.IsLoading;
            set
            {
                base.IsLoading = value;
                AddReserveCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Clearing the source also clears pending arrows, because arrows are built from the
        /// current PDF size and zoom scale.
        /// </summary>
        public override Stream PlanSource
        {
            get => base.PlanSource;
            set
            {
                base.PlanSource = value;
                AddReserveCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
                if (value == null)
                {
                    IsPdfLoaded = false;
                    PendingArrows?.Clear();
                }
            }
        }
        
        /// <summary>
        /// Returns an empty string when no access service was given.
        /// </summary>
        public override string Subtitle => _reserveAccessService?.ReserveModule.GetName() ?? string.Empty;

        public CachedReservesViewModel ReservesCache
        {
            get => _reservesCache;
            set
            {
                _reservesCache = value;
                OnPropertyChanged(nameof(ReservesCache));
            }
        }
        
        /// <summary>
        /// Displayed on-plan reserves. Every change notification triggers a full rebuild of
        /// PendingArrows through LocalizedReserves_CollectionChanged.
        /// </summary>
        public ObservableCollectionExtended<ReserveItemViewModel> LocalizedReserves { get; set; }
        public ObservableCollectionExtended<ReserveItemViewModel> OffPlanReserves { get; set; }
        public ObservableCollectionExtended<PendingArrowViewModel> PendingArrows { get; set; }
        public ReservesListFilterBridge Filter { get; set; }
        
        /// <summary>
        /// The command is swapped by mode: it creates a reserve at the tapped point, or places a
        /// chosen off-plan reserve there. It is an auto-property, so each swap raises
        /// OnPropertyChanged manually.
        /// </summary>
        public Command<Point> PlanTappedCommand { get; set; }
        public ICommand OpenPlanInfosCommand => _planInfoCommandHelper.Command;

        public override string NavigationId => Plan?.Id;

        /// <summary>
        /// Plan switching is also blocked while the add-mode buttons are collapsed or a measurement
        /// is in progress. AddModeButtonsVisible and IsInMeasureMode both re-evaluate the switch
        /// commands.
        /// </summary>
        public override bool CanSwitchToNextPlan => base.CanSwitchToNextPlan 
                                                    && AddModeButtonsVisible
                                                    && !IsInMeasureMode;

        public override bool CanSwitchToPreviousPlan => base.CanSwitchToPreviousPlan 
                                                        && AddModeButtonsVisible
                                                        && !IsInMeasureMode;

        public Command AddReserveCommand { get; set; }
        public Command CancelReserveCommand { get; set; }
        public Command OffPlanCommand { get; set; }
        public Command DeleteFilterCommand { get; set; }

        public Command<Tuple<object, Point>> ModifyReservePositionCommand { get; set; }

        public ReserveQuickEditionViewModel ResQuickEditionVM
        {
            get => _resQuickEditionVM;
            set
            {
                _resQuickEditionVM = value;
                OnPropertyChanged(nameof(ResQuickEditionVM));
            }
        }
        
        /// <summary>
        /// Closing the wizard drops the imported note, so it cannot fill a later, unrelated
        /// reserve.
        /// </summary>
        public bool CreationWizardOpened
        {
            get => _creationWizardOpened;
            set
            {
                _creationWizardOpened = value;
                OnPropertyChanged(nameof(CreationWizardOpened));
                if (!value)
                {
                    _importedNote = null;
                }
            }
        }
        
        public Command CancelQuickCreationCommand { get; set; }
        public Command FullCreationCommand { get; set; }
        public Command AddQuickCreationCommand { get; set; }
        public MutexAsyncCommand AddPJCommand { get; set; }
            
        public Command<object> ReserveLongPressCommand { get; set; }
        public Command<ReserveItemViewModel> SelectReserveCommand { get; set; }

        public Command OpenCloseMessageCommand { get; set; }

        public MutexAsyncCommand PickNoteCommand { get; set; }

        /// <summary>
        /// Returns one of two fixed character strings depending on AddModeButtonsVisible. The
        /// setter of that property raises this one.
        /// </summary>
        public string OpenCloseMessageText =>
            AddModeButtonsVisible ? "\uF078" : "\uF077";
        
        public bool AddModeButtonsVisible
        {
            get => _addModeVisible;
            set
            {
                _addModeVisible = value;
                OnPropertyChanged(nameof(AddModeButtonsVisible));
                OnPropertyChanged(nameof(OpenCloseMessageText));
                OnPropertyChanged(nameof(ShowAddButtons));
                SwitchToNextPlanCommand.ChangeCanExecute();
                SwitchToPreviousPlanCommand.ChangeCanExecute();
            }
        }
        
        public Command<Point> LongTapPositionActionsCommand { get; set; }
        
        public MutexAsyncCommand OpenReserveInFormCommand { get; set; }
        public MutexAsyncCommand<MeasureType> OpenMeasureModeCommand { get; set; }
        public Command<DroppableEffectArgs> SetReserveOutOfPlanCommand { get; set; }
        public Command<DroppableEffectArgs> PositionReserveOnPlanCommand { get; set; }
        public Command<Point> DragMovedCommand { get; set; }
        public Command DragLeftCommand { get; set; }
        public MeasureViewModel MeasureViewModel { get; private set; }
        
        public MutexAsyncCommand<BatMobile.Export.Options.Report> ExportReportCommand { get; set; }

        /// <summary>
        /// With no filter bridge, UpdateSequenceListAsync leaves the sequence untouched, GetFilters
        /// returns an empty list and OpenReserveInFormAsync orders by number.
        /// </summary>
        public PlanViewModel(SiteModel site, PlanModel plan,
            IReserveCreateService accessService) : this(site, plan, accessService, null)
        {
        }

        public PlanViewModel(SiteModel site, PlanModel plan, IReserveCreateService accessService, ReservesListFilterBridge filter) : base(site, plan)
        {
            _reserveAccessService = accessService;
            Filter = filter;

            // The wrappers must exist before LocalizedReserves is created and subscribed just
            // below.
            _localizedReserveCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(LocalizedReserves_CollectionChanged);
            _reserveItemViewModelMovedHandler = new WeakEventHandler<EventArgs>(PlanTranslationHelper.ElementMoved);

            PlanTappedCommand = new Command<Point>(async p => await CreateReserveFromPlusButtonAsync(p));

            // Shows the loading state around navigation to the plan information page. The second
            // delegate is the asynchronous can-execute check.
            _planInfoCommandHelper = new AsyncCanExecuteCommandHelper(async () =>
            {
                IsLoading = true;
                await PlanHelper.NavigateToPlanInformationsAsync(plan, _reserveAccessService);
                IsLoading = false;
            }, () => ApplicationModule.OBVOBEX.IsEnabledAsync(this.Site));

            LocalizedReserves = new ObservableCollectionExtended<ReserveItemViewModel>();
            LocalizedReserves.CollectionChanged += _localizedReserveCollectionChangedHandler.Handler;
            OffPlanReserves = new ObservableCollectionExtended<ReserveItemViewModel>();
            PendingArrows = new ObservableCollectionExtended<PendingArrowViewModel>();
            OpenReserveInFormCommand = new MutexAsyncCommand<ReserveItemViewModel>(OpenReserveInFormAsync);
            SelectReserveCommand = new Command<ReserveItemViewModel>(async r => await OpenSheetAsync(r));
            // IsEditionEnabled is false in add mode, so this command cannot re-enter add mode.
            AddReserveCommand = new Command(SwitchToAddReserveMode, () => IsEditionEnabled);
            CancelReserveCommand = new Command(CancelAddReserveMode);
            OffPlanCommand = new Command(async () => await OffPlanCommandActionAsync(), () => _isOffPlanEnabled);
            DeleteFilterCommand = new Command(async () => await DeleteFilterAsync(), CanDeleteFilter);
            CancelQuickCreationCommand = new Command(async () => await CancelQuickCreation());
            FullCreationCommand = new Command(async () => await LaunchFullCreation());
            AddQuickCreationCommand = new Command(async () => await AddQuickCreation());

            ModifyReservePositionCommand = new Command<Tuple<object, Point>>(async tuple => await ModifyReservePositionAsync(tuple.Item1, tuple.Item2));
            
            ReserveLongPressCommand = new Command<object>(ReserveLongPressAsync);
            OpenCloseMessageCommand = new Command(OpenCloseMessage);

            // OpenCloseMessage later replaces this command with one that creates a reserve
            // directly at the point and has no can-execute predicate.
            LongTapPositionActionsCommand = new Command<Point>(async point => await LongTapPositionActions(point), point =>CanProfilEdit && !IsInAddMode);
            AddPJCommand = new MutexAsyncCommand(AddQuickPhotoAsync);
            SetReserveOutOfPlanCommand = new Command<DroppableEffectArgs>(async args => await SetReserveOutOfPlanAsync(args.DragContext as ReserveItemViewModel, true));
            PositionReserveOnPlanCommand = new Command<DroppableEffectArgs>(async arg => await ModifyReservePositionAsync(arg.DragContext, arg.Position));
            DragLeftCommand = new Command(DraggingElementLeft);
            DragMovedCommand = new Command<Point>(DraggingElementMoved);
            ScanCodeCommand = new MutexAsyncCommand(ApplicationServices.ScanQRCode);
            OpenLegendCommand = new MutexAsyncCommand(OpenLegendAsync);
            OpenMeasureModeCommand = new MutexAsyncCommand<MeasureType>(OpenMeasureMode);
            MeasureViewModel = new MeasureViewModel(this);
            
            // Note import is offered only when a web app URL is configured and the add button
            // would be visible.
            PickNoteCommand = new MutexAsyncCommand(async () => await PickNoteAsync(null),
                () => !string.IsNullOrEmpty(NotePickerPopup.WebAppUrl) && ShowAddButton);
            // Export handling and its availability are delegated to ExportHelper, with this view
            // model passed as the IExportContext.
            ExportReportCommand = new MutexAsyncCommand<Report>(async r => await ExportHelper.LaunchReservesExportProcessAsync(r, Reserve.Export.Options.ReportRequestSource.Plan, this), r => ExportHelper.CanExportReport(r, this));
        }

        /// <summary>
        /// Decides per report type whether export is allowed. For example, a shared-area plan
        /// allows PVLivraison only if it is neither shared-area nor PSLA, so here it returns false.
        /// Unlisted report types are allowed only on shared-area plans whose report is a
        /// shared-area report. FicheReserve needs at least one reserve in the current sequence.
        /// </summary>
        private bool CanExportReservesReport(Report report)
        {
            switch (report)
            {
                case Report.RapportReserves: return true;
                case Report.FicheReserve: return _reserves?.Any() == true;
                case Report.PVReception: return true;
                case Report.PVReceptionLot: return _hasAnyValidIntervenant;
                case Report.PVLivraison: 
                case Report.PVAnticipe:
                case Report.PVCles:
                    return !_isSharedAreasItem && !_isPslaItem;
                case Report.PVClesPsla: return !_isSharedAreasItem && _isPslaItem;
                default:
                    return _isSharedAreasItem && report.IsSharedAreasReport();
            }
        }

        /// <summary>
        /// Returns a snapshot list, or an empty list when there is no filter bridge. It is passed
        /// as a delegate so the filters are read when the export runs.
        /// </summary>
        private IEnumerable<FilterViewModelBase> GetFilters()
        {
            return Filter?.FiltersVM?.Filters?.ToList() ?? new List<FilterViewModelBase>();
        }

        /// <summary>
        /// Returns null when there is no filter bridge or no column is sorted.
        /// </summary>
        private string GetSortedColumnId()
        {
            var sortedColumn = Filter?.SortSearchViewModel?.GetAllColumns().FirstOrDefault(c => c.IsSorted);
            return sortedColumn?.ColumnID;
        }

        /// <summary>
        /// The shared-area and PSLA flags are computed only for the OBVOBEX service. For any other
        /// service they keep their values.
        /// </summary>
        protected async Task ComputeExportConditionsAsync()
        {
            if (_reserveAccessService is ObvobexReserveAccessService)
            {
                // Reset before the lookup so that a plan without infos counts as not shared-area.
                // _isPslaItem keeps its previous value in that case.
                _isSharedAreasItem = false;
                PlanInfos planInfos = await this.Plan.GetPlanInfosAsync();
                if (planInfos != null)
                {
                    _isSharedAreasItem = planInfos.BienType == BienEnum.PARTIES_COMMUNES;
                    _isPslaItem = planInfos.TypeResidence == TypeResidence.Psla;
                }
            }
            
            // Runs for every service type. anyPrestataire becomes true as soon as one provider has
            // a company.
            var prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(this.Site.Id);
            var anyPrestataire = await prestataires.AnyAsync(async presta => await presta.GetEntrepriseAsync() != null);

            // vérification de la visibilité des champs legacy sur les lots ou entreprises
            if(anyPrestataire) anyPrestataire = await LegacyFieldTools.IsLegacyFieldEnabled("LotFieldId");
            // Short-circuit chain: the result stays true only if a company exists and both legacy
            // fields are enabled.
            if(anyPrestataire) anyPrestataire = await LegacyFieldTools.IsLegacyFieldEnabled("EntrepriseFieldId");

            _hasAnyValidIntervenant = anyPrestataire;

            // These flags feed CanExportReservesReport, so the export command has to re-read its
            // state.
            ExportReportCommand?.ChangeCanExecute();
        }

       
        /// <summary>
        /// Reserve report and reserve sheet exports get a filtered context that calls GetFilters
        /// and GetSortedColumnId at export time. Other reports get a plain context. Both contexts
        /// receive CanExportReservesReport. The `as` cast gives null when the service is not a
        /// ReserveAccessServiceBase.
        /// </summary>
        public ExportContextBase GetExportContext(Report report)
        {
            return report.In(Report.RapportReserves, Report.FicheReserve) ? new FilteredExportContext(_reserveAccessService as ReserveAccessServiceBase, Site, Plan, GetFilters, GetSortedColumnId, CanExportReservesReport)
                    : new ReservesExportContext(_reserveAccessService as ReserveAccessServiceBase, Site, Plan, CanExportReservesReport);
        }
        
        /// <summary>
        /// Leaves add mode and cancels any open quick creation first, which deletes the draft
        /// reserve and gives back its number. It then closes popups before creating the measure
        /// element, switching modes and asking for a scale if one is needed.
        /// </summary>
        private async Task OpenMeasureMode(MeasureType type)
        {
            if (IsInAddMode)
            {
                CancelAddReserveMode();
            }

            if (CreationWizardOpened)
            {
                await CancelQuickCreation();
            }
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            
            MeasureViewModel.CreateElementFromTypeAsync(type);
            IsInMeasureMode = true;
            await MeasureViewModel.OpenEditScaleIfNeeded();
        }

        /// <summary>
        /// With a location, coming from the long-tap menu, a reserve is created at once at that
        /// point. Without one, add mode is entered so the next plan tap creates the reserve.
        /// _importedNote is overwritten even when the picker returns null, which clears any earlier
        /// note.
        /// </summary>
        private async Task PickNoteAsync(Point? location)
        {
            IsLoading = true;

            // ferme toutes les popup avant d'ouvrir le popup de sélection
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            
            var pickerVM = new NotePickerPopupViewModel();

            // The loading indicator covers only popup closing and picker setup. It is removed
            // before the picker waits for the user.
            IsLoading = false;
            var note = await pickerVM.PickNoteAsync(this.Site.Id);
            _importedNote = note;
            if (note != null)
            {
                if (location.HasValue)
                {
                    await CreateReserveActionAsync(location.Value);
                }
                else
                {
                    // si location n'est pas null c'est que l'on vient de créer la réserve via le long tap, pas la peine de créer une seconde réserve
                    SwitchToAddReserveMode();
                }
            }
        }

        /// <summary>
        /// Expects a previous long press to have set _currentReserveItemViewModel.
        /// </summary>
        private void CancelDragAndDrop()
        {
            IsReservesLongPressed = false;
            _currentReserveItemViewModel.Moved -= _reserveItemViewModelMovedHandler.Handler;
        }
        
        /// <summary>
        /// Async void because it is an event handler. Any exception thrown inside LoadPendingArrows
        /// is not observed by the caller.
        /// </summary>
        private async void LocalizedReserves_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            await LoadPendingArrows();
        }

        /// <summary>
        /// Besides toggling the buttons, this replaces the long-tap command with one that creates a
        /// reserve directly at the point, with no action sheet and no can-execute predicate.
        /// </summary>
        private void OpenCloseMessage()
        {
            AddModeButtonsVisible = !AddModeButtonsVisible;
            LongTapPositionActionsCommand = new Command<Point>(async point =>await CreateReserveFromPlusButtonAsync(point));
        }

        /// <summary>
        /// Builds a menu keyed by localized labels and runs the command whose label the user
        /// picked. Options are added only when CanProfilEdit is true. Without them no sheet is
        /// shown, but the guard is still reset.
        /// </summary>
        private async Task LongTapPositionActions(Point point)
        {
            if (_isSheetOpen == false)
            {
                _isSheetOpen = true;

                var options = new Dictionary<string, ICommand>();

                if (CanProfilEdit)
                {
                    options.Add(Wording.Business.addReserveAction, new Command(async () => await CreateReserveFromLongTapAsync(point)));
                    if (!string.IsNullOrEmpty(NotePickerPopup.WebAppUrl))
                    {
                        options.Add(Wording.Business.importNote, new Command(async () => await PickNoteAsync(point)));
                    }

                    // Paste uses the copy cache. CopyFromLongTap lets the user choose which cached
                    // reserve to duplicate.
                    options.Add(Wording.Skeleton.paste, new Command(async () => await CopyFromLongTap(point)));
                }

                if (options.Any())
                {
                    var result = await Application.Current.MainPage.DisplayActionSheet(string.Empty,
                        Wording.Skeleton.cancel, null, options.Keys.ToArray());

                    // The cancel label is not a key in options, so choosing cancel fails
                    // TryGetValue and nothing runs.
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (options.TryGetValue(result, out ICommand command))
                        {
                            // Execute starts the async command without awaiting it, so the guard
                            // below is cleared while the chosen action may still be running.
                            command.Execute(null);
                        }
                    }
                }

                _isSheetOpen = false;
            }
        }

        private async Task CopyFromLongTap(Point point)
        {
            // Returns null when the user dismisses the selector, in which case nothing is created.
            var reserveVM = await ReservesCache.LaunchReservesCacheSelector();

            if (reserveVM != null)
            {
                await CreateReserveFromCopyAsync(point, reserveVM);
            }
        }

        /// <summary>
        /// Shared by ModifyReservePositionCommand and drops onto the plan. The view point is
        /// converted to document coordinates and saved only inside the unit square. For example,
        /// (0.25, 0.8) is saved, while (1.2, 0.5), outside the page, is ignored.
        /// </summary>
        private async Task ModifyReservePositionAsync(object res, Point point)
        {
            IsReservesLongPressed = false;
            PlanTranslationHelper.CancelContinuousMovement();
            if (res is ReserveItemViewModel resVM)
            {
                // envoi de l'event AnalyticsService sur le déplacement d'une réserve
                if(resVM.Model is ReserveOprModel resModel){
                    // A reserve that was off-plan is tracked as a drag-drop onto the drawing, and
                    // any other as a move on the drawing.
                    SegmentAnalyticsService.TrackMoveDefect(resModel.IsOutOfPlan ? DefectMoveType.DragDropToDrawing : DefectMoveType.ToDrawing);
                }
                // When PDFInfosExporter is null the position falls back to Point.Zero.
                var finalPos = PDFInfosExporter?.TransformToDocumentPosition(point.X, point.Y) ?? Point.Zero;
                if (Rectangle.FromLTRB(0, 0, 1, 1).Contains(finalPos))
                {
                    await SetReservePosition(resVM, finalPos);
                    resVM.Moved -= PlanTranslationHelper.ElementMoved;

                    // on refresh l'élément pour la ReserveCanvasControl
                    LocalizedReserves.Remove(resVM);
                    // Removing and re-adding raises two collection changes, which also rebuilds
                    // the pending arrows.
                    LocalizedReserves.Add(resVM);
                }
            }

            PlanTranslationHelper.CancelContinuousMovement();
        }

        /// <summary>
        /// The out-of-plan state is read before the position changes, because afterwards the
        /// reserve would report being on the plan. Only then does it move between the off-plan and
        /// on-plan lists, private and displayed. Models that are not IPositionnable2D are ignored.
        /// </summary>
        private async Task SetReservePosition(ReserveItemViewModel resVM, Point pos)
        {
            if (resVM.Model is IPositionnable2D res2D)
            {
                var isOutOfPlan = await res2D.GetIsOutOfPlanAsync();
                await res2D.SetPositionAsync(pos);
                await resVM.Model.Save();
                resVM.UpdateViewModelPosition(await res2D.GetPositionAsync());

                if (isOutOfPlan)
                {
                    // Si la position de la réserve a été changé pour qu'il s'affiche dans le plan, il faut mettre à jour les collections correspondantes.
                    _offplanReserves.Remove(resVM);
                    OffPlanReserves.Remove(resVM);
                    _localizedReserves.Add(resVM);
                    LocalizedReserves.Add(resVM);
                }
            }
        }

        /// <summary>
        /// A null position is what marks a reserve as off-plan. Nothing happens if the reserve is
        /// already off-plan. fromDragAndDrop only selects which analytics event is sent.
        /// </summary>
        private async Task SetReserveOutOfPlanAsync(ReserveItemViewModel resVM, bool fromDragAndDrop = false)
        {
            IsReservesLongPressed = false;
            if (resVM.Model is IPositionnable2D res2D
                && !await res2D.GetIsOutOfPlanAsync())
            {
                await res2D.SetPositionAsync(null);
                await resVM.Model.Save();

                // on refresh l'élément pour la ReserveCanvasControl
                _localizedReserves.Remove(resVM);
                LocalizedReserves.Remove(resVM);
                _offplanReserves.Add(resVM);
                OffPlanReserves.Add(resVM);

                if (fromDragAndDrop)
                {
                    SegmentAnalyticsService.TrackMoveDefect(DefectMoveType.DragDropOffDrawing);
                }
                else
                {
                    SegmentAnalyticsService.TrackMoveDefect(DefectMoveType.OffDrawing);
                }
            }


        }

        private void DraggingElementMoved(Point point)
        {
            // Forwards the drag point to the plan translation helper with a null sender.
            PlanTranslationHelper.ElementMoved(null, new PointEventArgs(point));
        }

        private void DraggingElementLeft()
        {
            PlanTranslationHelper.CancelContinuousMovement();
        }
        
        /// <summary>
        /// Stores the long-pressed reserve and subscribes its Moved event through the stored
        /// handler so that CancelDragAndDrop can remove it. The long-press flag is set even when
        /// the argument is not a reserve view model.
        /// </summary>
        private void ReserveLongPressAsync(object obj)
        {
            if (obj is ReserveItemViewModel itemVM)
            {
                _currentReserveItemViewModel = itemVM;
                _currentReserveItemViewModel.Moved += _reserveItemViewModelMovedHandler.Handler;
                
            }

            IsReservesLongPressed = true;
        }
        
        private async Task CreateReserveFromLongTapAsync(Point p)
        {
            SegmentAnalyticsService.TrackCreationWizard(DefectCreationType.LongPress);
            await CreateReserveActionAsync(p);
        }

        private async Task CreateReserveFromPlusButtonAsync(Point p)
        {
            SegmentAnalyticsService.TrackCreationWizard(DefectCreationType.PlanPlusButton);
            await CreateReserveActionAsync(p);
        }

        /// <summary>
        /// Reinstalls the creation tap command, undoing any placement mode set by
        /// InitSetReserveInPlanAsync. It also enables OffPlanCommand and expands the button row
        /// before entering add mode.
        /// </summary>
        private void SwitchToAddReserveMode()
        {
            PlanTappedCommand = new Command<Point>(async p => await CreateReserveFromPlusButtonAsync(p));
            _isOffPlanEnabled = true;
            OnPropertyChanged(nameof(PlanTappedCommand));
            OffPlanCommand.ChangeCanExecute();
            
            AddModeButtonsVisible = true;
            IsInAddMode = true;
        }

        /// <summary>
        /// Creates the reserve with no point, so it starts off-plan, then leaves add mode.
        /// CreateReserveAsync already clears IsLoading. The final assignment repeats that after add
        /// mode is cancelled.
        /// </summary>
        private async Task OffPlanCommandActionAsync()
        {
            IsLoading = true;
            SegmentAnalyticsService.TrackCreationWizard(DefectCreationType.PlanPlusButton);
            await CreateReserveAsync();

            CancelAddReserveMode();
            IsLoading = false;
        }

        /// <summary>
        /// Resets every filter and forces a full reload so that hidden reserves come back. A
        /// cancelled navigation token is swallowed so that the loading state is still cleared.
        /// </summary>
        private async Task DeleteFilterAsync()
        {
            IsLoading = true;

            try
            {
                Filter.ResetAllFilters();
                await DisplayElementsAsync(_navigationToken.Token, forceReloadReserves: true);
            }
            catch (OperationCanceledException ) { }

            IsLoading = false;
        }

        private bool CanDeleteFilter()
        {
            // For example, with no active filter but a search value of "abc" this returns true. A
            // value made only of whitespace does not count.
            return Filter != null && (Filter.IsFiltering || !string.IsNullOrWhiteSpace(Filter.SearchValue));
        }

        /// <summary>
        /// Creation from a point always ends add mode, whichever path opened it.
        /// </summary>
        private async Task CreateReserveActionAsync(Point point)
        {
            await CreateReserveAsync(point);
            CancelAddReserveMode();
        }
        
        /// <summary>
        /// Creates and numbers a new reserve through the service, positions it (a null point leaves
        /// it off-plan) and fills it from any imported note. It then opens the quick creation
        /// wizard when at least one wizard field applies, and otherwise navigates straight to the
        /// full form. Nothing is added to the lists here. That happens when the reserve comes back
        /// through ReverseLoadVMAsync.
        /// </summary>
        private async Task CreateReserveAsync(Point? point = null)
        {
            IsLoading = true;

            var res = await _reserveAccessService.CreateReserveAsync(Site, Plan.Id);

            if (res is IPositionnable2D resPos) 
            {
                await resPos.SetPositionAsync(point);
            }

            if (_importedNote != null)
            {
                await NoteHelper.CompleteDefectAsync(_importedNote, res);
            }

            ResQuickEditionVM = new ReserveQuickEditionViewModel(res, _reserveAccessService.ModuleContext);
            var wizardFields = await ResQuickEditionVM.GetWizardFieldsAsync();
            if (wizardFields.Any())
            {
                // on vérifie quels seront les champs visibles par la modale de création rapide, on démarre la modale seulement quand l'un de ces champs est présent
                await ResQuickEditionVM.InitAsync();
                CreationWizardOpened = true;
                _resPJPopup = new ReserveQuickEditionGalery(ResQuickEditionVM);
                // Text from the imported note is offered as temporary suggestions for the wizard's
                // fields.
                ResQuickEditionVM.ListELRVM.SetTemporarySuggestions(NoteHelper.GetContentStrings(_importedNote));
            }
            else
            {
                var formPage = new ReserveFormPage(new ReserveFormViewModel(
                    ResQuickEditionVM.Model.Accept<ReserveEditionViewModelBase>(new ReserveCreationViewModelResolver(_reserveAccessService)), _reserveAccessService));
                await AppViewModel.Instance.NavigateAsync(formPage, true);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Order: create a numbered reserve, copy the source content into it, position it, save the
        /// plan, add the first history entries and save the reserve. The Added action is then
        /// recorded in ReturnedDataHistory and replayed locally through ReverseLoadVMAsync, which
        /// inserts the reserve into the lists.
        /// </summary>
        private async Task CreateReserveFromCopyAsync(Point point, ReserveViewModelBase reserveVM)
        {
            IsLoading = true;

            if (reserveVM != null)
            {
                var newReserve = await _reserveAccessService.CreateReserveAsync(Site, Plan.Id);
                
                newReserve.Copy(reserveVM.Model);
                
                if (newReserve is IPositionnable2D resPos) 
                {
                    await resPos.SetPositionAsync(point);
                }

                await Plan.Save();

                newReserve.AddFirstHistoElements();

                await newReserve.Save();
                
                var rAct = new ReserveActionParameter(new List<ReserveActionItem>()
                {
                    new ReserveActionItem(newReserve, Plan.Id, DocumentAction.Added)
                });

                AppViewModel.Instance.ReturnedDataHistory.Add(rAct);

                await ReverseLoadVMAsync(rAct);

                SegmentAnalyticsService.TrackAction(TrackingAction.PasteDefect);
            }

            IsLoading = false;
        }

        /// <summary>
        /// The list passed to the form defines the previous and next navigation there. When
        /// filtering or sorting, _reserves is already ordered by UpdateSequenceListAsync. Otherwise
        /// it is ordered by Number, so numbers 3, 1, 2 become 1, 2, 3.
        /// </summary>
        private Task OpenReserveInFormAsync(ReserveItemViewModel reserveItemVM)
        {
            var reservesInPlan = _reserves;

            // quand on ne filtre pas et qu'on ne trie pas, il s'agit de faire un tri manuel sur la séquence pour une liste cohérente dans la formPage
            if (Filter == null || (!Filter.IsFiltering && !Filter.IsSorting))
            {
                reservesInPlan = _reserves.OrderBy(r => r.Number).ToList();
            }

            return reserveItemVM.OpenInFormAsync(_reserveAccessService as ReserveAccessServiceBase, reservesInPlan);
        }

        /// <summary>
        /// A tap ends any drag started by a long press, so continuous movement is stopped and the
        /// long-press state cleared before the menu opens. Edit is always offered, copy is offered
        /// to users who are not subcontractors, and moving into or out of the plan only for
        /// editable reserves when the profile can edit.
        /// </summary>
        private async Task OpenSheetAsync(ReserveItemViewModel resVM)
        {
            PlanTranslationHelper.CancelContinuousMovement();
            resVM.Moved -= PlanTranslationHelper.ElementMoved;
            IsReservesLongPressed = false;

            if (_isSheetOpen == false)
            {
                _isSheetOpen = true;

                var options = new Dictionary<string, Command> {
                    { Wording.Business.editReserve, new Command(async () => await OpenReserveInFormAsync(resVM)) }
                };

                if(!Session.CurrentUser.IsSubcontractor()){
	                options.Add(Wording.Skeleton.copy, new Command(async () => await ReservesCache.AddReserve(resVM)));
                }
                
                if(CanProfilEdit && resVM.IsEditable)
                {
	                if (LocalizedReserves.Contains(resVM))
	                {
		                options.Add(Wording.Business.moveReserveOutOfPlan, new Command(async () => await SetReserveOutOfPlanAsync(resVM)));
	                }
	                else
	                {
		                // Does not move the reserve yet. It arms the next plan tap to place this
		                // reserve.
		                options.Add(Wording.Business.moveReserveToPlan, new Command(() => InitSetReserveInPlanAsync(resVM)));
	                }
                }

                // The sheet title is the reserve label followed by the reserve's displayed number.
                var result = await Application.Current.MainPage.DisplayActionSheet(Wording.Business.reserve + " " + resVM.NumberPresentation, Wording.Skeleton.cancel, null, options.Keys.ToArray());

                if (!string.IsNullOrEmpty(result))
                {
                    if (options.TryGetValue(result, out Command command))
                    {
                        command.Execute(null);
                    }
                }

                _isSheetOpen = false;
            }
        }

        /// <summary>
        /// Saves the plan and the draft reserve with its first history entries and stores the
        /// entered values as suggestions. It then closes the wizard and replays an Added action so
        /// that the reserve appears in the on-plan or off-plan list according to its position.
        /// </summary>
        private async Task AddQuickCreation()
        {
            await Plan.Save();
            
            ResQuickEditionVM.Model.AddFirstHistoElements();
            
            await ResQuickEditionVM.Model.Save();

            await ResQuickEditionVM.SaveSuggestionsAsync();

            CreationWizardOpened = false;

            var rAct = new ReserveActionParameter(new List<ReserveActionItem>()
            {
                new ReserveActionItem(ResQuickEditionVM.Model, Plan.Id, DocumentAction.Added)
            });

            AppViewModel.Instance.ReturnedDataHistory.Add(rAct);

            await ReverseLoadVMAsync(rAct);
        }

        private async Task LaunchFullCreation()
        {
            // Turns the draft from the quick wizard into a creation edition view model through the
            // resolver visitor.
            var editionVMBase = ResQuickEditionVM.Model
                .Accept<ReserveEditionViewModelBase>(new ReserveCreationViewModelResolver(_reserveAccessService));

            // conserver les valeurs saisies pour la suggestion automatique
            if (editionVMBase is ReserveEditionViewModel editionVM)
            {
                // Must run before CreationWizardOpened is set to false below, because that setter
                // clears _importedNote.
                editionVM.SetTemporarySuggestions(NoteHelper.GetContentStrings(_importedNote));
            }
            
            var page = new ReserveFormPage(new ReserveFormViewModel(editionVMBase, _reserveAccessService));
            
            await AppViewModel.Instance.NavigateAsync(page, true);
            // The draft is not deleted here, unlike CancelQuickCreation. It continues in the full
            // form.
            CreationWizardOpened = false;
        }

        protected override async Task OpenLegendAsync()
        {
            await PlanLegendPopup.LaunchNewPopupAsync(false);
        }
        
        /// <summary>
        /// Loads only once. The measure scale is taken from the plan's current scale.
        /// </summary>
        protected void LoadMeasureViewModel()
        {
            if (!MeasureViewModel.IsLoaded)
            {
                MeasureViewModel.PlanScale = Plan.ActualPlanScale;
                MeasureViewModel.LoadVM();
            }
        }
        
        /// <summary>
        /// An arrow is built only when both this reserve and its predecessor are on the plan and
        /// PDF information is available. It uses the current PDF size and zoom, so it has to be
        /// rebuilt when those change.
        /// </summary>
        protected async Task<PendingArrowViewModel> GetPendingArrowVMFromReserve(IPositionnable2D positionable)
        {
            if (!await positionable.GetIsOutOfPlanAsync())
            {
                var fromPositionable = await GetPreviousPositionableFromAsync(positionable);
                if (PDFInfosExporter != null && fromPositionable != null && !await fromPositionable.GetIsOutOfPlanAsync())
                {
                    var arrowVM = new PendingArrowViewModel(fromPositionable, positionable, PDFInfosExporter.GetCurrentPdfSize(), PDFInfosExporter.GetCurrentZoomScale());
                    await arrowVM.LoadVMAsync();
                    return arrowVM;
                }
            }

            return null;
        }

        /// <summary>
        /// Only displayed on-plan reserves are searched. A predecessor that is filtered out,
        /// off-plan or not an OPR reserve gives no arrow.
        /// </summary>
        protected virtual async Task<IPositionnable2D> GetPreviousPositionableFromAsync(IPositionnable2D positionable)
        {
            if (positionable is ReserveOprModel reserveOpr && LocalizedReserves.Any(r => r.Model.Id == reserveOpr.PreviousReserveId))
            {
                return LocalizedReserves.First(r => r.Model.Id == reserveOpr.PreviousReserveId)
                    .Model as ReserveOprModel;
            }

            return null;
        }

        /// <summary>
        /// Opens the list view with the same filter bridge, so filters and sorting are shared
        /// between the plan and the list.
        /// </summary>
        protected override Task SwitchToElementsAsync()
        {
            var page = new ReservesListPage(new ReservesListViewModel(_reserveAccessService, Site, Plan,
                new ReserveListToPlanNavPresenter(Site, Plan, _reserveAccessService), Filter), true);
            return AppViewModel.Instance.NavigateAsync(page);
        }

        /// <summary>
        /// Rebuilds _reserves from the service and orders it, then splits each reserve by position
        /// into local lists that are copied into the private fields at the end. A reserve with no
        /// positionable (null) counts as off-plan. On cancellation the exception leaves the method
        /// before the private lists are replaced.
        /// </summary>
        protected virtual async Task PreLoadReserves(CancellationToken ct)
        {
            _reserves = new List<ReserveItemViewModel>(await GetReservesAsync(ct));

            // Runs before the split, so both positional lists follow the filtered and sorted
            // sequence order.
            await UpdateSequenceListAsync();

            var localizedReserves = new List<ReserveItemViewModel>();
            var offplanReserves = new List<ReserveItemViewModel>();

            // La boucle est en arrière plan, pour ne pas bloquer l'UI, mais l'ajout dans ObservableCollection est fait sur l'UI (dans DisplayElementsAsync) car sinon crash à l'init du VM
            await Task.Run(async () =>
            {
                foreach (var reserveVM in _reserves)
                {
                    ct.ThrowIfCancellationRequested();
                    await reserveVM.LoadAsync();

                    var pos = await GetPositionAsync(reserveVM);
                    if (pos != null)
                    {
                        reserveVM.UpdateViewModelPosition(await pos.GetPositionAsync());
                    }

                    if (pos == null || await pos.GetIsOutOfPlanAsync())
                    {
                        offplanReserves.Add(reserveVM);
                    }
                    else
                    {
                        localizedReserves.Add(reserveVM);
                    }
                }
            });

            // The private lists are replaced only after the whole loop succeeds. The observable
            // collections are filled later, on the UI thread, by DisplayElementsAsync.
            _localizedReserves = new List<ReserveItemViewModel>(localizedReserves);
            _offplanReserves = new List<ReserveItemViewModel>(offplanReserves);

            ExportReportCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Runs only until the base marks the view model as loaded. Permissions and the copy cache
        /// come before PreLoadReserves. Export conditions come last because FicheReserve
        /// availability depends on the loaded _reserves.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            if (!_isLoaded)
            {
                await _planInfoCommandHelper.LoadCanExecute();

                // Starts outside add mode and with no plan error, which re-evaluates the creation
                // commands.
                IsInAddMode = false;
                PlanError = false;
                CanProfilEdit = await PermissionsController.CanCreateReserveAsync(Site, GetPlanModule(), _reserveAccessService.ModuleContext);

                var cache = await this.Site.GetCachedReservesAsync();
                ReservesCache = new CachedReservesViewModel(Site, _reserveAccessService, cache);

                await PreLoadReserves(ct);

                await base.LoadVMAsync(initData, ct);

                LoadMeasureViewModel();

                await ComputeExportConditionsAsync();
            }
        }

        /// <summary>
        /// Subcontractors see only plans on which the service returns at least one reserve. For
        /// example, 5 candidate plans of which 2 have reserves give 2 plans. This costs one reserve
        /// query per candidate plan. Other users get every candidate.
        /// </summary>
        protected override async Task<IEnumerable<BatMobile.Site.Decoupage.Model.PlanModel>> GetPlansAsync(CancellationToken ct)
        {
            // quand prestataire filtre les plans concernés par les réserves du prestataire via l'affectation
            var plans = new List<PlanModel>();
            var planCandidates = await base.GetPlansAsync(ct);
            if (Session.CurrentUser.IsSubcontractor())
            {
                foreach (var plan in planCandidates)
                {
                    if ((await _reserveAccessService.GetReservesAsync(Site, plan, ct)).Any())
                    {
                        plans.Add(plan);
                    }
                }
            }
            else
            {
                plans.AddRange(planCandidates);
            }

            return plans;
        }

        /// <summary>
        /// Applies each returned document action in turn. Added reserves go into the private lists
        /// and are displayed only if they pass the filter. Deleted reserves are removed everywhere.
        /// Modified reserves are hidden or refreshed. RefreshNext refreshes successors so their
        /// arrows follow. AddNext opens the wizard for a follow-up reserve. Arrows are rebuilt once
        /// at the end if any action asks for it, then export conditions and the base class are
        /// updated.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default(CancellationToken))
        {
            if (returnedData is ReserveActionParameter rAct)
            {
                foreach (var doc in rAct.DocumentActions)
                {
                    // Entries without an id are skipped entirely, including their follow-up flags.
                    if (string.IsNullOrEmpty(doc.Id)) continue;

                    if (doc.Action.HasFlag(DocumentAction.Added))
                    {
                        if (doc.DocumentReference.TryGetTarget(out var reserveModel) && reserveModel != null)
                        {
                            var viewModel = reserveModel.Accept<ReserveItemViewModel>(new ReserveItemViewModelResolver(_reserveAccessService));
                            await viewModel.LoadAsync();

                            IPositionnable2D pos = await GetPositionAsync(viewModel);
                            viewModel.UpdateViewModelPosition(await pos.GetPositionAsync());
                            // list is null when there is no filter bridge. That case counts as
                            // visible in the checks below.
                            var list = Filter?.ReservesFiltersService.ApplyFiltersToReserves(new List<ReserveItemViewModel>(){viewModel}, Filter.FiltersVM.Filters);
                            if (await pos.GetIsOutOfPlanAsync())
                            {
                                _offplanReserves.Add(viewModel);
                                if (list == null || list.Any()) OffPlanReserves.Add(viewModel);
                            }
                            else
                            {
                                _localizedReserves.Add(viewModel);
                                if (list == null || list.Any()) LocalizedReserves.Add(viewModel);
                            }

                            _reserves.Add(viewModel);

                            await UpdateSequenceListAsync();

                            ExportReportCommand?.ChangeCanExecute();
                        }
                    }
                    else if (doc.Action.HasFlag(DocumentAction.Deleted))
                    {
                        // Looked up in the displayed collections only, so a reserve hidden by the
                        // filter is not found here.
                        var vm = LocalizedReserves.Concat(OffPlanReserves).FirstOrDefault(i => i.Model.Id == doc.Id);
                        if (vm != null)
                        {
                            _localizedReserves.Remove(vm);
                            LocalizedReserves.Remove(vm);
                            _offplanReserves.Remove(vm);
                            OffPlanReserves.Remove(vm);

                            _reserves.Remove(vm);

                            ExportReportCommand?.ChangeCanExecute();
                        }
                    }
                    else if (doc.Action.HasFlag(DocumentAction.Modified))
                    {
                        var vm = LocalizedReserves.FirstOrDefault(i => i.Model.Id == doc.Id) ?? OffPlanReserves.FirstOrDefault(i => i.Model.Id == doc.Id);
                        var list = Filter?.ReservesFiltersService.ApplyFiltersToReserves(new List<ReserveItemViewModel>(){vm}, Filter.FiltersVM.Filters);
                        // Si modif, il ne faut supprimer la réserve que de la liste Localized ou OffPlan dans la VM, car la réserve est déjà modifié (dans les données), si on fait un refresh total, la liste va contenir des doublons.
                        if (vm != null)
                        {
	                        // A reserve that no longer matches the filter is removed from display
	                        // only. The private lists keep it, so resetting filters shows it
	                        // again.
	                        if (list != null && !list.Any())
	                        {
		                        LocalizedReserves.Remove(vm);
		                        OffPlanReserves.Remove(vm);
	                        }
	                        else
	                        {
								vm.Refresh();
	                        }
                        }

                        await UpdateSequenceListAsync();
                    }

                    if (doc.Action.HasFlag(DocumentAction.RefreshNext))
                    {
                        if (doc.DocumentReference.TryGetTarget(out var resParam) && resParam != null)
                        {
                            // on refresh les réserves de la liste pour mettre à jour les flèches, ListItemViewModel fait un refresh du model pour avoir les nouvelles positions des réserves
                            var listToRefresh = _localizedReserves.Where(item => item.Model.PreviousReserveId == resParam.Id).ToList();
                            listToRefresh.AddRange(_offplanReserves.Where(item=> item.Model.PreviousReserveId == resParam.Id));
                            foreach (var item in listToRefresh)
                            {
                                item.Refresh();
                            }
                        }
                    }

                    // Creates the follow-up reserve through the service, places it at the
                    // suggested position when one is returned, and opens the quick creation wizard
                    // on it.
                    if (doc.Action.HasFlag(DocumentAction.AddNext) && doc.DocumentReference.TryGetTarget(out var res1))
                    {
                        IsLoading = true;

                        if (res1 is ReserveOprModel resModel)
                        {
                            var (newOpr, newPos, palmires) = await _reserveAccessService.CreateReserveSuivanteAsync(Site, res1, Plan);
                            if (newOpr is ReserveOprModel reserveOprModel)
                            {
                                if(newPos != null){
                                    await reserveOprModel.SetPositionAsync(newPos, false);
                                }
                                
                                ResQuickEditionVM = new ReserveQuickEditionViewModel(reserveOprModel, _reserveAccessService.ModuleContext);
                                await ResQuickEditionVM.InitAsync();   
                                CreationWizardOpened = true;
                                _resPJPopup = new ReserveQuickEditionGalery(ResQuickEditionVM);
                                SegmentAnalyticsService.TrackCreationWizard(DefectCreationType.AddNext);
                            }
                        }

                        IsLoading = false;
                    }
                }

                // Evaluated once after the loop, so several actions asking for it cause a single
                // rebuild.
                if (rAct.DocumentActions.Any(x => x.Action.HasFlag(DocumentAction.RefreshPendingArrows)))
                {
                    await LoadPendingArrows();
                }
            }

            // OBVOBEX export conditions depend on the reserves and assignments, so they are recomputed
            // after every return.
            if (_reserveAccessService is ObvobexReserveAccessService)
            {
                await ComputeExportConditionsAsync();
            }

            // Delegates to the base InitAsync when the view model has not finished loading yet.
            if (!_isLoaded)
            {
                await InitAsync(null);
            }
            
            await base.ReverseLoadVMAsync(returnedData, ct);
        }
        
        /// <summary>
        /// Applies, in order, the active filters, the search text and the sorted column to
        /// _reserves, replacing the list at each step. Nothing happens without a filter bridge or
        /// when its Reserves is null. Sorting expects one column marked as sorted, because First
        /// throws otherwise. For example, 10 reserves with 4 matching the filter and 2 matching the
        /// search leave 2 in the sequence.
        /// </summary>
        protected async Task UpdateSequenceListAsync()
        {
            if (Filter != null && Filter.Reserves != null)
            {
                if (Filter.ReservesFiltersService != null &&
                    Filter.IsFiltering)
                {
                    _reserves = Filter.ReservesFiltersService.ApplyFiltersToReserves(_reserves,
                        Filter.FiltersVM.Filters).ToList();
                }

                if (!string.IsNullOrEmpty(Filter.SearchValue))
                {
                    _reserves = await Filter.SortSearchViewModel.FilterListOnSearchAsync(_reserves.ToList(), Filter.SearchValue);
                }

                if (Filter.IsSorting)
                {
                    ReservesListColumnViewModel sortedColumn =
                        Filter.SortSearchViewModel.GetAllColumns().First(c => c.IsSorted);
                    _reserves = Filter.SortSearchViewModel.SortList(_reserves.ToList(), sortedColumn.SortState, sortedColumn.Field);
                }
                ExportReportCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// The wizard is closed first, which clears the imported note. The reserve counter is then
        /// decremented so the next reserve reuses the number, and the local draft is deleted. The
        /// type check passes whenever the service is non-null, since the field is declared with
        /// that interface.
        /// </summary>
        protected async Task CancelQuickCreation()
        {
            CreationWizardOpened = false;
            
            if (_reserveAccessService is IReserveCreateService iCreateService)
            {
                await iCreateService.DecrementCurrentNumberAsync(Site, Plan.Id);
            }
            
            await ResQuickEditionVM.Model.DeleteLocalAsync();
        }

        /// <summary>
        /// Only displayed OPR reserves whose state is computed can carry an arrow.
        /// </summary>
        protected virtual IEnumerable<IPositionnable2D> GetItemsForArrows()
        {
            return LocalizedReserves.Where(r => r?.Model is ReserveOprModel && r.Model.IsStateComputed).Select(r => r.Model as ReserveOprModel).ToList();
        }
        
        /// <summary>
        /// Clears only the displayed collections. The private lists are kept so that
        /// DisplayElementsAsync can refill from them.
        /// </summary>
        public override void ClearElements()
        {
            LocalizedReserves.Clear();
            OffPlanReserves.Clear();
        }
        
        /// <summary>
        /// A None token is replaced by the base load token. Reserves are reloaded when the private
        /// lists do not exist yet or a reload is forced. On-plan reserves are added only when a PDF
        /// is loaded, in batches of 10 with a 50 ms pause and a cancellation check before each
        /// batch. For example, 25 reserves go in as 10, 10 and 5 over about 150 ms. Off-plan
        /// reserves are added at once, ordered by number.
        /// </summary>
        public override async Task DisplayElementsAsync(CancellationToken token, bool forceReloadReserves = false)
        {
            if (token == CancellationToken.None)
            {
                token = _loadToken;
            }

            bool listsAreNotInit = (_localizedReserves == null || _offplanReserves == null);

            if (listsAreNotInit || forceReloadReserves)
            {
                await PreLoadReserves(token);
                // The collections are cleared after the reload, so the old items stay visible
                // while the reload runs.
                ClearElements();
            }

            if (PlanSource != null)
            {
                foreach (var batch in _localizedReserves.ToList().Batch(10))
                {
                    await Task.Delay(50);
                    token.ThrowIfCancellationRequested();
                    LocalizedReserves.AddRange(batch);
                }
            }

            OffPlanReserves.AddRange(_offplanReserves.OrderBy(r => r.Number));

            DeleteFilterCommand.ChangeCanExecute();
            ExportReportCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Builds every arrow first and swaps the collection contents only at the end. The view is
        /// never left with a partial set while the awaits run.
        /// </summary>
        public async Task LoadPendingArrows()
        {
            var pendingReserves = GetItemsForArrows();

            var listArrowVMS = new List<PendingArrowViewModel>();
            foreach (var reserve in pendingReserves)
            {
                var arrowVM = await GetPendingArrowVMFromReserve(reserve);
                if (arrowVM != null)
                {
                    listArrowVMS.Add(arrowVM);
                }
            }

            PendingArrows.Clear();
            PendingArrows.AddRange(listArrowVMS);
        }
        
        /// <summary>
        /// Expects _resPJPopup to have been created when the quick creation wizard opened.
        /// </summary>
        public async Task AddQuickPhotoAsync()
        {
            await DisplayPopupService.Instance.ShowPopupAsync(_resPJPopup);
        }

        /// <summary>
        /// A message is shown only when the error changes to a password, corrupted file or security
        /// scheme error. _lastError, a base field, is reset to None afterwards in every case.
        /// </summary>
        public async Task OnLastErrorChanged(ErrorType previousError, ErrorType lastError)
        {
            if (previousError != lastError)
            {
                switch (lastError)
                {
                    case ErrorType.IncorrectPassword:
                    case ErrorType.CorruptedFile:
                    case ErrorType.Password:
                    case ErrorType.UnsupportedSecurityScheme:
                        await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.errorPDF, Wording.Skeleton.ok);
                        break;
                    case ErrorType.Unknown:
                        break;
                    case ErrorType.None:
                        break;
                    case ErrorType.UnlimitedJavaScript:
                        break;
                }
            }

            _lastError = ErrorType.None;
        }

        public void CancelAddReserveMode()
        {
            IsInAddMode = false;
        }

        /// <summary>
        /// Converts service models into item view models through the resolver visitor. GDC items
        /// are also given the current plan id.
        /// </summary>
        public async Task<IEnumerable<ReserveItemViewModel>> GetReservesAsync(CancellationToken token = default)
        {
            var reserveVMs = new List<ReserveItemViewModel>((await _reserveAccessService.GetReservesAsync(Site, Plan, token))
                .Select(r => r.Accept<ReserveItemViewModel>(new ReserveItemViewModelResolver(_reserveAccessService))));

            foreach (var reserveVM in reserveVMs.Where(r => r is ReserveGdcItemViewModel))
            {
                (reserveVM as ReserveGdcItemViewModel).SetCurrentPlanId(Plan.Id);
            }

            return reserveVMs;
        }

        /// <summary>
        /// A GDC reserve's position comes from the plan's predecessor BienModel, and is null when
        /// the predecessor is not a BienModel. An OPR reserve is its own positionable. Any other
        /// model gives null, which callers treat as off-plan.
        /// </summary>
        public async Task<IPositionnable2D> GetPositionAsync(ReserveViewModelBase res)
        {
            if (res.Model is ReserveGdcModel reserveGdcModel)
            {
                PositionnableItemModel position = null;
                var bien = await Plan.GetPredecessorAsync() as BienModel;
                if (bien != null)
                {
                    position = await bien.GetPositionableItemFromPlanReserveAsync(reserveGdcModel, Plan);
                }

                return position;
            }

            return res.Model as ReserveOprModel;
        }

        public virtual ApplicationModule GetPlanModule()
        {
            return _reserveAccessService.ReserveModule.GetModule();
        }

        /// <summary>
        /// Arms placement mode: the next plan tap positions this reserve instead of creating one.
        /// OffPlanCommand is disabled because the reserve is already off-plan.
        /// </summary>
        public void InitSetReserveInPlanAsync(ReserveItemViewModel resVM)
        {
            PlanTappedCommand = new Command<Point>(async pt => await SetReserveInPlanAsync(resVM, pt));
            _isOffPlanEnabled = false;
            OnPropertyChanged(nameof(PlanTappedCommand));
            OffPlanCommand.ChangeCanExecute();
            
            IsInAddMode = true;
        }

        /// <summary>
        /// Placement ends add mode. SwitchToAddReserveMode reinstalls the creation tap command the
        /// next time add mode is entered.
        /// </summary>
        public async Task SetReserveInPlanAsync(ReserveItemViewModel resVM, Point pos)
        {
            await SetReservePosition(resVM, pos);
            CancelAddReserveMode();
            SegmentAnalyticsService.TrackMoveDefect(DefectMoveType.ToDrawing);
        }

    }
}
