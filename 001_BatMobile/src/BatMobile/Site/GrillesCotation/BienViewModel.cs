/*
 * Drives the page for one bien of a site, which shows a checklist of grilles (pieces, sub-pieces
 * and control points) and a set of PDF plans on which reserves are placed as positionnable items.
 * LoadVMAsync reads the edit permission, builds the reserve copy cache and loads Reserves before
 * the grilles, because each grille loads against that shared collection; plans and their items are
 * built only once, by LoadPlansAsync, when plan mode is first needed. Creation starts in
 * AddNewReserve or a long tap and ends in a quick wizard or the full form; either way the result
 * comes back as a ReserveActionParameter handled by ReverseLoadVMAsync, which updates Reserves and
 * PositionnableItems. The fields _goBackToThisPtc and _importedNote carry state between these
 * steps. BeforeNavigateBackAsync saves, unloads the PDF, unsubscribes and disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation.Composition;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.NoteImport;
using BatMobile.Site.Plan;
using BatMobile.Site.Plan.Mesure;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation
{
    public class BienViewModel : PageSkeletonViewModelBase, IDisposable
    {
        #region Static

        /// <summary>
        /// Static, so it is shared by every instance in the process. It is set while an action
        /// sheet from LongTapPositionActions or OpenSheetAsync is awaiting a choice, and any
        /// further request for a sheet is ignored until it is cleared.
        /// </summary>
        private static bool _isSheetOpen;

        #endregion

        #region Fields

        /// <summary>
        /// Starts true, so the add-mode button panel is expanded. OpenCloseMessage toggles it, and
        /// the next/previous plan commands can run only while it is true.
        /// </summary>
        private         bool                      _addModeVisible         = true;
        private readonly BienModel                _bien;
        private readonly IReserveCreateService    _reserveAccessService;
        private readonly ReservesListFilterBridge _filter;

        private GrilleCotationChantierViewModel       _selectedGrilleChantier;
        private PlanGdcViewModel                      _selectedPlan;
        /// <summary>
        /// PlanInputMessage evaluates this delegate on every read. AddNewReserve and
        /// PlaceReservePOI replace it, and it returns an empty string until one of them runs.
        /// </summary>
        private Func< string >                        _computePlanInputMessage = () => "";
        private PtcSelectorHelper                     _ptcSelector;
        /// <summary>
        /// Holds the control point from which a creation was started while the checklist was shown.
        /// GoBackToPtcIfNeeded scrolls back to it once the creation ends or is cancelled, then
        /// clears it.
        /// </summary>
        private PointControleChantierViewModel        _goBackToThisPtc         = null;
        private PointControleChantierViewModel        _itemToScrollTo;
        private GrilleMultiPageMode                   _currentMode;
        private double                                _viewerWidth;
        private double                                _viewerHeight;
        private PdfInfosExporter                      _currentPdfInfosExporter;
        private ErrorType                             _currentLastError;
        private bool                                  _canProfilEdit;
        /// <summary>
        /// A single wrapper around IsInMeasureModeChanged. SetCurrentPlan subscribes its Handler to
        /// the selected plan and unsubscribes it from the previous plan, and
        /// BeforeNavigateBackAsync unsubscribes it on exit.
        /// </summary>
        private WeakEventHandler< EventArgs >         _isInMeasureModeChangedManager;
        /// <summary>
        /// LoadPlansAsync sets this after its first run, whether or not any plan was found. Nothing
        /// in this class resets it, so plans are built once per instance.
        /// </summary>
        private bool                                  _plansLoaded;
        private Command                               _createWithoutPositionCommand;
        private CachedReservesViewModel               _reservesCache;
        private bool                                  _isInMeasureMode;
        /// <summary>
        /// Holds the note picked in PickNoteAsync, which the next creation uses to prefill the
        /// reserve and its suggestions. It is cleared whenever CurrentMode is assigned or the
        /// creation wizard is closed.
        /// </summary>
        protected NoteWebViewDto                      _importedNote         = null;
        private ReserveGdcQuickEditionViewModel       _resQuickEditionVM    = null;
        private bool                                  _creationWizardOpened = false;
        private Command< Point >                      _inputModeCommand;
        private bool                                  _isInAddMode;
        /// <summary>
        /// The attachment gallery for the reserve currently in quick creation. It is rebuilt each
        /// time ResQuickEditionVM is replaced and shown by AddQuickPhotoAsync.
        /// </summary>
        public ReserveQuickEditionGalery              _resPJPopup;
        #endregion

        #region Properties

        /// <summary>
        /// True only on a tablet in landscape. In that case both panels are shown at once,
        /// SwitchToPage does nothing and LoadVMAsync loads plans at startup. The value is computed
        /// on every read, so bindings see an orientation change only when UpdateDisplaySettings
        /// raises notifications.
        /// </summary>
        public bool ShouldBeFullView =>
            DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape
         && DeviceInfo.Idiom              == DeviceIdiom.Tablet;

        /// <summary>
        /// A zero-width length hides the plans column, and a star length lets it take the remaining
        /// space.
        /// </summary>
        public GridLength PlansGridLength =>
            PlansDisplayed ? new GridLength( 1, GridUnitType.Star ) : new GridLength( 0 );

        public GridLength ChecklistGridLength =>
            ChecklistDisplayed ? new GridLength( 1, GridUnitType.Star ) : new GridLength( 0 );

        public SiteModel Chantier { get; protected set; }

        public string Label
        {
            get { return _bien?.Label; }
        }

        public ObservableCollectionExtended< GrilleCotationChantierViewModel > GrillesChantier { get; protected set; }

        /// <summary>
        /// Only SetCurrentGrille writes the backing field, and it raises the change notification
        /// after the grille has loaded.
        /// </summary>
        public GrilleCotationChantierViewModel SelectedGrilleChantier
        {
            get { return _selectedGrilleChantier; }
            set
            {
                // Null and re-selecting the current grille are ignored, so no reload happens in
                // those cases.
                if ( value != null && value != _selectedGrilleChantier )
                {
                    IsLoading = true;

                    // Loading is not awaited. The continuation clears IsLoading when the task
                    // ends, whether it completed or faulted.
                    SetCurrentGrille( value ).ContinueWith( t => IsLoading = false, TaskScheduler.Current );
                }
            }
        }

        /// <summary>
        /// This same collection is passed to each grille's LoadAsync, to the form opened by
        /// OpenReserveInFormAsync, and to LoadPoisAsync, which uses it to pair each positionnable
        /// item with its reserve.
        /// </summary>
        public ObservableCollectionExtended< ReserveGdcItemViewModel > Reserves { get; set; }

        /// <summary>
        /// Shared by reference with every PlanGdcViewModel built in LoadPlansAsync. Adding or
        /// removing an item here is therefore how the plans show or hide it.
        /// </summary>
        public ObservableCollectionExtended< PositionnableItemViewModel > PositionnableItems { get; set; }

        public PointControleChantierViewModel ItemToScrollTo
        {
            get { return _itemToScrollTo; }
            set
            {
                _itemToScrollTo = value;
                OnPropertyChanged( nameof( ItemToScrollTo ) );
            }
        }

        public GrilleMultiPageMode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                // Assigning any mode, even the current one, discards a picked note. This is why
                // PickNoteAsync switches page before it asks for the note.
                _currentMode  = value;
                _importedNote = null;
                OnPropertyChanged( nameof( CurrentMode ) );
                OnPropertyChanged( nameof( ChecklistDisplayed ) );
                OnPropertyChanged( nameof( PlansDisplayed ) );
                OnPropertyChanged( nameof( ChecklistGridLength ) );
                OnPropertyChanged( nameof( PlansGridLength ) );
                OpenPlanInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// In full view this and PlansDisplayed are both true, whatever CurrentMode holds.
        /// </summary>
        public bool ChecklistDisplayed => CurrentMode == GrilleMultiPageMode.CheckList || ShouldBeFullView;

        public bool PlansDisplayed => CurrentMode == GrilleMultiPageMode.Plans || ShouldBeFullView;

        public ObservableCollectionExtended< PlanGdcViewModel > Plans { get; set; }

        public PlanGdcViewModel SelectedPlan
        {
            get { return _selectedPlan; }
            set
            {
                // SetCurrentPlan is started without being awaited. The field changes inside it,
                // after the previous plan's PDF has been unloaded.
                if ( value != null && value != _selectedPlan )
                {
                    SetCurrentPlan( value );
                }
            }
        }

        public PtcSelectorHelper PtcSelector
        {
            get { return _ptcSelector; }
            set
            {
                _ptcSelector = value;
                OnPropertyChanged( nameof( PtcSelector ) );
            }
        }

        public PdfInfosExporter CurrentPDFInfosExporter
        {
            get { return _currentPdfInfosExporter; }
            set
            {
                _currentPdfInfosExporter = value;
                OnPropertyChanged( nameof( CurrentPDFInfosExporter ) );
            }
        }

        public double ViewerWidth
        {
            get { return _viewerWidth; }
            set
            {
                _viewerWidth = value;
                // The value is also pushed to the current plan's translation helper.
                // SetCurrentPlan copies both the width and the height onto each newly selected
                // plan.
                if ( SelectedPlan != null ) SelectedPlan.PlanTranslationHelper.ViewerWidth = value;

                OnPropertyChanged( nameof( ViewerWidth ) );
            }
        }

        public double ViewerHeight
        {
            get { return _viewerHeight; }
            set
            {
                _viewerHeight = value;
                if ( SelectedPlan != null ) SelectedPlan.PlanTranslationHelper.ViewerHeight = value;

                OnPropertyChanged( nameof( ViewerHeight ) );
            }
        }

        public ErrorType CurrentPDFLastError
        {
            get { return _currentLastError; }
            set
            {
                var oldLastError = _currentLastError;
                _currentLastError = value;

                // No change notification is raised here. The plan receives the old and new error
                // values, and its returned task is not awaited.
                Task _ = SelectedPlan?.OnLastErrorChanged( oldLastError, _currentLastError );
            }
        }

        public ReserveGdcQuickEditionViewModel ResQuickEditionVM
        {
            get => _resQuickEditionVM;
            set
            {
                _resQuickEditionVM = value;
                OnPropertyChanged( nameof( ResQuickEditionVM ) );
            }
        }

        public bool CreationWizardOpened
        {
            get => _creationWizardOpened;
            set
            {
                _creationWizardOpened = value;
                OnPropertyChanged( nameof( CreationWizardOpened ) );
                OnPropertyChanged( nameof( CreationWizardClosed ) );
                // Closing the wizard discards the picked note, so a later creation does not reuse
                // it.
                if ( !value )
                    _importedNote = null;
            }
        }

        public bool CreationWizardClosed => !CreationWizardOpened;

        public Command CancelQuickCreationCommand { get; set; }

        public Command FullCreationCommand { get; set; }

        public Command AddQuickCreationCommand { get; set; }

        public Command< Tuple< object, Point > > ModifyPOIPositionCommand { get; set; }

        public MutexAsyncCommand AddPJCommand { get; set; }

        #endregion

        #region  PageSkeletonViewModelBase

        public override string Title
        {
            get { return Wording.Business.grillesCotation + " - " + _bien?.Label; }
        }

        public override string NavigationId { get { return _bien?.Id; } }

        /// <summary>
        /// LoadVMAsync sets this from the create-reserve permission. Each command whose can-execute
        /// reads it, directly or through IsEditionEnabled or ShowAddButton, is requeried here.
        /// </summary>
        public bool CanProfilEdit
        {
            get => _canProfilEdit;
            set
            {
                _canProfilEdit = value;
                OnPropertyChanged( nameof( CanProfilEdit ) );
                OnPropertyChanged( nameof( IsEditionEnabled ) );
                OnPropertyChanged( nameof( ShowAddButton ) );
                (AddReserveCommand as Command)?.ChangeCanExecute();
                OpenSelectedGroupEditorCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
                CheckAllSelectedPointsControleCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// For example, with the permission granted, no load running and neither add nor measure
        /// mode active, this is true. Any one of those conditions turning the other way makes it
        /// false and disables the commands that depend on it.
        /// </summary>
        public bool IsEditionEnabled => IsLoading == false && CanProfilEdit && !IsInAddMode && !IsInMeasureMode;

        public bool ShowAddButton => CanProfilEdit && !IsInAddMode && !IsInMeasureMode;

        /// <summary>
        /// The add-mode buttons show only in add mode and while the panel is expanded.
        /// </summary>
        public bool ShowAddButtons => IsInAddMode && AddModeButtonsVisible;

        public bool ConnectionDisabled => SelectedPlan != null && SelectedPlan.ConnectionDisabled;

        /// <summary>
        /// The base flag is extended so that the commands gated by IsEditionEnabled are requeried
        /// each time loading starts or stops.
        /// </summary>
        public override bool IsLoading
        {
            get { return base.IsLoading; }
            set
            {
                base.IsLoading = value;
                OnPropertyChanged( nameof( IsEditionEnabled ) );
                (AddReserveCommand as Command)?.ChangeCanExecute();
                OpenSelectedGroupEditorCommand?.ChangeCanExecute();
            }
        }

        public CachedReservesViewModel ReservesCache
        {
            get { return _reservesCache; }
            set
            {
                _reservesCache = value;
                OnPropertyChanged( nameof( ReservesCache ) );
            }
        }

        public Command< LinkItemAction > LinkItemCommand { get; set; }

        public Command< DroppableEffectArgs > LinkReserveByDropCommand { get; set; }

        public Command CancelInputModeCommand { get; set; }

        public Command< PointControleChantierViewModel > AddReserveCommand { get; set; }

        public Command CreateWithoutPositionCommand
        {
            get { return _createWithoutPositionCommand; }
            set
            {
                _createWithoutPositionCommand = value;
                OnPropertyChanged( nameof( CreateWithoutPositionCommand ) );
            }
        }

        public Command SwitchToNextPlanCommand { get; set; }

        public Command SwitchToPreviousPlanCommand { get; set; }

        public Command EditCompositionCommand { get; set; }

        public Command< ReserveGdcItemViewModel > SelectReserveCommand { get; set; }

        public Command< PositionnableItemViewModel > SelectPoiCommand { get; set; }

        public Command CloseReserveCreationWizardCommand { get; set; }

        public Command< GrilleMultiPageMode > SwitchPageModeCommand { get; set; }

        public MutexAsyncCommand OpenSelectedGroupEditorCommand { get; set; }

        public Command SwitchToReservesCommand { get; private set; }

        public Command DeleteFilterCommand { get; set; }

        public Command< Point > LongTapPositionActionsCommand { get; set; }

        #endregion

        #region Plan mode

        public Command< Point > InputModeCommand
        {
            get { return _inputModeCommand; }
            set
            {
                _inputModeCommand = value;
                OnPropertyChanged( nameof( InputModeCommand ) );
            }
        }

        public string PlanInputMessage
        {
            get { return _computePlanInputMessage(); }
        }

        public Command OpenCloseMessageCommand { get; set; }

        /// <summary>
        /// Returns one of two icon glyph strings, depending on whether the add-mode panel is
        /// expanded.
        /// </summary>
        public string OpenCloseMessageText => AddModeButtonsVisible ? "\uF078" : "\uF077";

        public bool AddModeButtonsVisible
        {
            get { return _addModeVisible; }
            set
            {
                _addModeVisible = value;
                OnPropertyChanged( nameof( AddModeButtonsVisible ) );
                OnPropertyChanged( nameof( OpenCloseMessageText ) );
                OnPropertyChanged( nameof( ShowAddButtons ) );
                SwitchToNextPlanCommand.ChangeCanExecute();
                SwitchToPreviousPlanCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Leaving add mode drops InputModeCommand, so a tap on the plan no longer creates or
        /// places anything.
        /// </summary>
        public bool IsInAddMode
        {
            get { return _isInAddMode; }
            set
            {
                _isInAddMode = value;
                OnPropertyChanged( nameof( IsInAddMode ) );
                OnPropertyChanged( nameof( ShowAddButton ) );
                OnPropertyChanged( nameof( IsEditionEnabled ) );
                OnPropertyChanged( nameof( ShowAddButtons ) );
                OnPropertyChanged( nameof( ShowAddButton ) );

                if ( !value )
                {
                    InputModeCommand = null;
                }
            }
        }

        /// <summary>
        /// This class has no setter for it. The selected plan raises IsInMeasureModeChanged, and
        /// the handler re-raises this property.
        /// </summary>
        public bool IsInMeasureMode => SelectedPlan != null && SelectedPlan.IsInMeasureMode;

        #endregion

        #region Commands

        public Command OpenPlanInfosCommand { get; set; }

        public Command CancelDragAndDropCommand { get; set; }

        public MutexAsyncCommand ScanCodeCommand { get; set; }

        public MutexAsyncCommand OpenLegendCommand { get; set; }

        public MutexAsyncCommand< MeasureType > OpenMeasureModeCommand { get; set; }

        public MutexAsyncCommand< ReserveGdcItemViewModel > OpenReserveInFormCommand { get; set; }

        public MutexAsyncCommand PickNoteCommand { get; set; }

        public MutexAsyncCommand SaveChecklistCommand { get; set; }

        public MutexAsyncCommand< ConformeValue > CheckAllSelectedPointsControleCommand { get; set; }

        #endregion

        /// <summary>
        /// Without a filter bridge, DeleteFilterCommand cannot execute and InitializeReservesAsync
        /// skips every filter, search and sort step.
        /// </summary>
        public BienViewModel( SiteModel chantier, BienModel bien,
                              IReserveCreateService             accessService )
            : this( chantier, bien, accessService, null )
        {
        }

        /// <summary>
        /// Only creates collections and commands. Data loading happens later, in LoadVMAsync and
        /// LoadPlansAsync.
        /// </summary>
        public BienViewModel( SiteModel chantier, BienModel bien, IReserveCreateService accessService, ReservesListFilterBridge filter )
            : base( true )
        {
            Chantier            = chantier;
            _bien               = bien;
            _reserveAccessService = accessService;
            _filter             = filter;

            GrillesChantier      = new ObservableCollectionExtended< GrilleCotationChantierViewModel >();
            Plans                = new ObservableCollectionExtended< PlanGdcViewModel >();
            Reserves             = new ObservableCollectionExtended< ReserveGdcItemViewModel >();
            PositionnableItems   = new ObservableCollectionExtended< PositionnableItemViewModel >();
            PtcSelector          = new PtcSelectorHelper();
            // Plan switching needs a neighbouring plan, an expanded add-mode panel and no active
            // measure.
            SwitchToNextPlanCommand = new Command( async () => await SwitchToNextPreviousPlan() ,
                                                   () => SelectedPlanHasNext() && AddModeButtonsVisible && !IsInMeasureMode );
            SwitchToPreviousPlanCommand = new Command( async () => await SwitchToNextPreviousPlan( false ),
                                                       () => SelectedPlanHasPrevious() && AddModeButtonsVisible && !IsInMeasureMode );
            OpenReserveInFormCommand    = new MutexAsyncCommand< ReserveGdcItemViewModel >( OpenReserveInFormAsync );
            SelectReserveCommand        = new Command< ReserveGdcItemViewModel >( async res => await OpenSheetAsync( res ) );
            SelectPoiCommand            = new Command< PositionnableItemViewModel >( async poi => await OpenSheetAsync( poi?.ReserveVM ) );
            CancelInputModeCommand      = new Command( async () => await CancelInputMode() );
            // The command parameter is the control point to link the reserve to. It can be null
            // when the creation does not start from the checklist.
            AddReserveCommand           = new Command< PointControleChantierViewModel >( async pointControle => await AddNewReserve( pointControle ),
                                                                                    p => IsEditionEnabled );

            // Setting all points is gated on the permission only, not on loading or add mode.
            CheckAllSelectedPointsControleCommand = new MutexAsyncCommand< ConformeValue >( CheckAllPointsControleAsync,
                                                                                            cv => CanProfilEdit );

            CancelQuickCreationCommand  = new Command( async () => await CancelQuickCreation() );
            FullCreationCommand         = new Command( async () => await LaunchFullCreation() );
            AddQuickCreationCommand     = new Command( async () => await AddQuickCreation() );
            ModifyPOIPositionCommand    = new Command< Tuple< object, Point > >( async ( tuple ) => await ModifyPOIPositionAsync( tuple.Item1, tuple.Item2 ) );
            CloseReserveCreationWizardCommand = new Command( async () => await GoBackToPtcIfNeeded() );
            SwitchPageModeCommand             = new Command< GrilleMultiPageMode >( async x => await SwitchToPage( x ) );
            OpenSelectedGroupEditorCommand =
                new MutexAsyncCommand( OpenSelectedGroupEditor, () => IsEditionEnabled );
            SwitchToReservesCommand  = new Command( async () => await SwitchToReservesAsync() );
            // The command can execute only while a filter or search is active.
            // InitializeReservesAsync requeries it after each rebuild.
            DeleteFilterCommand      = new Command( async () => await DeleteFilterAsync(), CanDeleteFilter );
            OpenCloseMessageCommand  = new Command( OpenCloseMessage );
            LongTapPositionActionsCommand = new Command<Point>( async ( point ) => await LongTapPositionActions( point ) );

            // Can-execute depends on the selected plan and the page mode, so CurrentMode and
            // SetCurrentPlan requery it.
            OpenPlanInfosCommand   = new Command( OpenCurrentPlanInfos, CanOpenPlansInfos );
            AddPJCommand           = new MutexAsyncCommand( AddQuickPhotoAsync );
            LinkReserveByDropCommand =
                new Command< DroppableEffectArgs >( async a => await LinkReserveByDropAsync( a ) );
            CancelDragAndDropCommand = new Command( CancelDragAndDrop );
            ScanCodeCommand          = new MutexAsyncCommand( BatMobile.Skeleton.ApplicationServices.ScanQRCode );
            OpenLegendCommand        = new MutexAsyncCommand( OpenLegendAsync );
            OpenMeasureModeCommand   = new MutexAsyncCommand< MeasureType >( OpenMeasureMode );
            // Wraps the measure-mode handler so the same Handler instance can be added to and
            // removed from each plan's event.
            _isInMeasureModeChangedManager = new WeakEventHandler< EventArgs >( IsInMeasureModeChanged );
            // Importing a note requires a configured web app URL and no active measure.
            PickNoteCommand = new MutexAsyncCommand( async () => await PickNoteAsync(),
                                                     () => !string.IsNullOrEmpty( NotePickerPopup.WebAppUrl ) && !IsInMeasureMode );
            SaveChecklistCommand = new MutexAsyncCommand( SaveChecklistAsync );
        }

        /// <summary>
        /// Saves every grille, the bien and its navigation backup, then shows a success
        /// notification for four seconds. Loading is cleared only after that notification call
        /// returns.
        /// </summary>
        private async Task SaveChecklistAsync( )
        {
            IsLoading = true;
            await SaveAsync();
            await NotificationPopup.LaunchNewNotificationAsync( Wording.Skeleton.modificationsSaved,
                                                                    NotificationMode.Success, 4000 );
            IsLoading = false;
        }

        /// <summary>
        /// Called when the selected plan enters or leaves measure mode. It refreshes the flags
        /// derived from IsInMeasureMode and requeries the commands that it disables.
        /// </summary>
        private void IsInMeasureModeChanged( object sender, EventArgs e )
        {
            OnPropertyChanged( nameof( IsInMeasureMode ) );
            OnPropertyChanged( nameof (ShowAddButton) );
            OnPropertyChanged( nameof (IsEditionEnabled) );
            OnPropertyChanged( nameof (ShowAddButton) );
            (AddReserveCommand as Command)?.ChangeCanExecute();
            PickNoteCommand?.ChangeCanExecute();
            SwitchToNextPlanCommand?.ChangeCanExecute();
            SwitchToPreviousPlanCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// When location is set, the call comes from the long-tap sheet and the reserve is created
        /// at that point. Otherwise it comes from PickNoteCommand and add mode is entered.
        /// </summary>
        private async Task PickNoteAsync( Point? location = null )
        {
            IsLoading = true;
            // The switch happens before the note is stored, because assigning CurrentMode clears
            // _importedNote.
            if ( CurrentMode == GrilleMultiPageMode.CheckList )
            {
                await SwitchToPage( GrilleMultiPageMode.Plans );
            }

            await DisplayPopupService.Instance.CloseAllPopupAsync();
            var pickerVM = new NotePickerPopupViewModel();
            IsLoading   = false;
            // Loading was cleared just before, because the picker waits for the user. A null
            // result, such as a cancelled pick, leads to no creation.
            _importedNote = await pickerVM.PickNoteAsync( Chantier.Id );

            if ( _importedNote != null )
            {
                // A creation at the long-tapped point then returns to the remembered control
                // point, if there is one.
                if ( location != null )
                {
                    await CreateReserveFromLongTapAsync( location.Value );
                    await GoBackToPtcIfNeeded();
                }
                else
                {
                    // If add mode is already active, its pending InputModeCommand will use the
                    // note on the next tap, so add mode is not started again.
                    if ( !IsInAddMode )
                    {
                        await AddNewReserve( _goBackToThisPtc );
                    }
                }
            }
        }

        private async Task OpenLegendAsync()
        {
            await PlanLegendPopup.LaunchNewPopupAsync( true );
        }

        private void CancelDragAndDrop()
        {
            if ( SelectedPlan != null )
                SelectedPlan.IsReservesLongPressed = false;
        }

        /// <summary>
        /// Acts only when a reserve item is dropped onto a control point. Any other pairing of drag
        /// context and drop parameter is ignored.
        /// </summary>
        private async Task LinkReserveByDropAsync( DroppableEffectArgs a )
        {
            if ( a.DragContext is ReserveGdcItemViewModel reserveVM
                 && a.DragParameter is PointControleChantierViewModel ptcVM )
            {
                IsLoading = true;
                await UpdatePtcForReserve( reserveVM, ptcVM.PointControleChantier.PointControleId,
                                           ptcVM.PointControleChantier.PieceChantierId );
                IsLoading = false;
            }
        }

        private void OpenCurrentPlanInfos()
        {
            SelectedPlan.OpenPlanInfosCommand?.Execute( null );
        }

        /// <summary>
        /// True only when the selected plan's own command can run and the plans panel is visible,
        /// either in plan mode or in full view.
        /// </summary>
        private bool CanOpenPlansInfos()
        {
            return SelectedPlan?.OpenPlanInfosCommand?.CanExecute( null ) == true
                   && (CurrentMode == GrilleMultiPageMode.Plans || ShouldBeFullView);
        }

        /// <summary>
        /// Records the creation source, then creates the reserve at the point and links it to the
        /// remembered control point, which may be null.
        /// </summary>
        private async Task CreateReserveFromLongTapAsync( Point p )
        {
            SegmentAnalyticsService.TrackCreationWizard( DefectCreationType.LongPress );
            await CreateNewReserve( p, _goBackToThisPtc );
        }

        /// <summary>
        /// The static flag prevents a second sheet while one is already open. Without edit
        /// permission no option is added, so no sheet is shown at all.
        /// </summary>
        private async Task LongTapPositionActions( Point point )
        {
            if ( !_isSheetOpen )
            {
                _isSheetOpen = true;

                var options = new Dictionary<string, Command>();
                // Add and paste are offered only outside add mode, and note import only when the
                // web app URL is set.
                if ( CanProfilEdit )
                {
                    if ( !IsInAddMode )
                    {
                        options.Add( Wording.Business.addReserveAction,
                                     new Command( async () => await CreateReserveFromLongTapAsync( point ) ) );
                    }
                    if ( !string.IsNullOrEmpty( NotePickerPopup.WebAppUrl ) )
                    {
                        options.Add( Wording.Business.importNote,
                            new Command( async () => await PickNoteAsync( point ) ) );
                    }

                    if ( !IsInAddMode )
                    {
                        options.Add( Wording.Skeleton.paste, new Command( async () => await CopyFromLongTap( point ) ) );
                    }
                }

                // Choosing Cancel returns the cancel label, which is not a key of options, so
                // nothing runs.
                if ( options.Any() )
                {
                    var result = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(
                                                                                                     string.Empty, Wording.Skeleton.cancel, null, options.Keys.ToArray() );
                    if ( !string.IsNullOrEmpty( result ) )
                    {
                        // The chosen command is executed without being awaited, so the flag is
                        // released while the action may still be running.
                        if ( options.TryGetValue( result, out var command ) )
                        {
                            command.Execute( null );
                        }
                    }
                }

                // Reset inside the guarded block, so a sheet request that was rejected does not
                // change the flag.
                _isSheetOpen = false;
            }
        }

        /// <summary>
        /// Lets the user pick a reserve from the copy cache. A null result, such as a cancelled
        /// pick, creates nothing.
        /// </summary>
        private async Task CopyFromLongTap( Point point )
        {
            var result = await ReservesCache.LaunchReservesCacheSelector();

            if ( result != null )
            {
                await CreateReserveFromCopyAsync( point, result );
            }
        }

        /// <summary>
        /// Creates a reserve, copies the picked reserve onto it and places it at the tapped point
        /// of the selected plan.
        /// </summary>
        private async Task CreateReserveFromCopyAsync( Point point, ReserveViewModelBase reserveVM )
        {
            IsLoading = true;

            var res = await _reserveAccessService.CreateReserveAsync( Chantier, _bien.Id );
            // If the service returns a model that is not a GDC reserve, nothing is created and
            // only the loading flag changes.
            if ( res is ReserveGdcModel newReserve )
            {
                if ( reserveVM != null )
                 {
                    newReserve.Copy( reserveVM.Model );
                 }

                // The POI is saved before the reserve's first history entries are added and the
                // reserve is saved. The bien is saved last.
                var poi = await _bien.CreatePoiAsync( SelectedPlan.Plan, newReserve, point.X, point.Y );
                await poi.Save();

                newReserve.AddFirstHistoElements();
                await newReserve.Save();

                await _bien.Save();

                // Builds the same Added action a form returns on completion, so that
                // ReverseLoadVMAsync adds the item view models exactly as it does after
                // navigation.
                var rAct = new ReserveActionParameter(new List< ReserveActionItem >(2)
                {
                    new ReserveGdcActionItem( newReserve, newReserve.IdBien, poi, null, null,
                                                  DocumentAction.Added ),
                } );

                // Recording the action lets other pages that read the returned-data history see
                // this creation too.
                AppViewModel.Instance.ReturnedDataHistory.Add( rAct );

                // This call adds the reserve row and its POI view model to Reserves and
                // PositionnableItems.
                await ReverseLoadVMAsync( rAct );

                SegmentAnalyticsService.TrackAction( TrackingAction.PasteDefect );
            }

            IsLoading = false;
        }

        /// <summary>
        /// Ignored unless the dragged object is a positionnable item and a PDF exporter is
        /// available to convert coordinates.
        /// </summary>
        private async Task ModifyPOIPositionAsync( object poi, Point point )
        {
            if ( poi is PositionnableItemViewModel poiVM && CurrentPDFInfosExporter != null )
            {
                // The dropped point is in viewer coordinates and is converted here into a position
                // on the PDF document.
                var finalPos =
                    CurrentPDFInfosExporter.TransformToDocumentPosition( point.X, point.Y );

                await poiVM.Model.SetPositionAsync( finalPos );
                await poiVM.Model.Save();
                await poiVM.UpdateViewModelPositionAsync();

                // Removing and re-adding the item raises collection notifications, so the plans
                // redraw it at its new position.
                PositionnableItems.Remove( poiVM );
                PositionnableItems.Add( poiVM );

                // Stops the drag-follow movement and detaches the move handler that was set up
                // when the reserve was long-pressed.
                SelectedPlan.PlanTranslationHelper.CancelContinuousMovement();
                poiVM.ReserveVM.Moved -= SelectedPlan.PlanTranslationHelper.ElementMoved;
                SelectedPlan.IsReservesLongPressed = false;
            }
        }

        /// <summary>
        /// The service is cast with as, so this receives null when the service is not a
        /// ReserveAccessServiceBase. Reserves is passed as the list the form works on.
        /// </summary>
        private Task OpenReserveInFormAsync( ReserveGdcItemViewModel reserveItemVM )
        {
            return reserveItemVM.OpenInFormAsync( _reserveAccessService as ReserveAccessServiceBase, Reserves );
        }

        /// <summary>
        /// Shows the action sheet for one reserve. Each option is added only under its own
        /// condition, and the chosen option's command runs without being awaited.
        /// </summary>
        private async Task OpenSheetAsync( ReserveGdcItemViewModel resVM )
        {
            // Any drag in progress on the plan is stopped first, even if a sheet is already open
            // and no new one will be shown.
            if ( SelectedPlan != null )
            {
                SelectedPlan.PlanTranslationHelper.CancelContinuousMovement();
                resVM.Moved -= SelectedPlan.PlanTranslationHelper.ElementMoved;
                SelectedPlan.IsReservesLongPressed = false;
            }

            // Only one sheet at a time. The static flag is shared with LongTapPositionActions.
            if ( !_isSheetOpen )
                {
                _isSheetOpen = true;

                var options = new List< ( string, Command ) >()
                {
                    (
                        Wording.Business.editReserve,
                        new Command( async () => await OpenReserveInFormAsync( resVM ) )
                    )
                };

                int poisCount = 0;

                // Copying into the cache is offered to every user who is not a subcontractor.
                if ( !ApplicationServices.Session.CurrentUser.IsSubcontractor() )
                {
                    options.Add( (
                        Wording.Skeleton.copy,
                        new Command( async () => await ReservesCache.AddReserve( resVM ) )
                    ) );
                }

                // Plans are loaded here because counting this reserve's items needs the full
                // PositionnableItems list. Outside this branch the count stays at zero.
                if ( IsEditionEnabled && resVM.IsEditable )
                {
                    await LoadPlansAsync();
                    poisCount = PositionnableItems.Where( poiVM => string.Equals( poiVM.Model.IdReserve, resVM.Model.Id ) )
                                             .ToList().Count;
                    options.Add( (
                        Wording.Business.moveReserve,
                        new Command( async () => await PlaceReservePOI( resVM ) )
                    ) );
                    options.Add( (
                        Wording.Business.updatePtc,
                        new Command( async () => await SelectPtc( resVM ) )
                    ) );
                    options.Add( (
                        string.Format( Wording.Business.removePois, poisCount ),
                        new Command( async () => await RemoveAllPoi( resVM.Model.Id ) )
                    ) );
                }

                // For example, a linked reserve with two items, viewed in plan mode with edition
                // enabled, gets both display-in-checklist and remove-current. With one item only
                // remove-all is offered, and an unlinked reserve gets no checklist entry.
                if ( CurrentMode == GrilleMultiPageMode.Plans || ShouldBeFullView )
                {
                    if ( resVM.ModelGDC.HasPointControle() )
                    {
                        options.Add( (
                            Wording.Business.displayInChecklist,
                            new Command( async () => await ShowInChecklist( resVM ) )
                        ) );
                    }

                    // Removing one item is offered only when another item will remain. Otherwise
                    // remove-all covers the case.
                    if ( IsEditionEnabled && poisCount > 1 )
                    {
                        options.Add( (
                            Wording.Business.removeCurrentPoi,
                            new Command( async () => await RemoveCurrentPoi( resVM ) )
                        ) );
                    }
                }

                // The title is the reserve label and number, followed by a not-linked warning when
                // the reserve has no control point.
                var result = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(
                                                                                                 $"{Wording.Business.reserve} {resVM.NumberPresentation}{( resVM.ModelGDC.HasPointControle() ? "" : $" - {Wording.Business.notLinked}{Wording.Skeleton.exclamationMark}" )}", Wording.Skeleton.cancel, null, options.Select( o => o.Item1 ).ToArray() );
                    if ( !string.IsNullOrEmpty( result ) )
                    {
                        // Options are matched by label, and the first option with that label runs.
                        // Cancel matches none.
                        if ( options.Any( o => o.Item1 == result ) )
                        {
                            options.First( o => o.Item1 == result ).Item2.Execute( null );
                        }
                    }
                _isSheetOpen = false;
                }
            }

        /// <summary>
        /// Finds the control point of a reserve in the checklist and scrolls to it. This can switch
        /// grilles, after asking the user.
        /// </summary>
        private async Task ShowInChecklist( ReserveGdcItemViewModel resVM )
        {
            IsLoading = true;

            // The current grille is searched first and the other grilles after it, in their list
            // order.
            var grilles = new List< GrilleCotationChantierViewModel >() { SelectedGrilleChantier };
            grilles.AddRange( GrillesChantier.Except( grilles ) );

            foreach ( var grille in grilles )
            {
                // Other grilles are loaded lazily, only when they have no pieces yet.
                if ( grille != SelectedGrilleChantier && !grille.PiecesChantier.Any() )
                {
                    await grille.LoadAsync( Reserves );
                }

                var piece = grille.PiecesChantier.FirstOrDefault( p => p.PieceChantier?.Id == resVM.ModelGDC.PieceChantierId );
                if ( piece != null )
                {
                    // A match in another grille needs user consent. If the user refuses, the whole
                    // search ends with no navigation.
                    if ( grille != SelectedGrilleChantier )
                    {
                        var result =
                            await ApplicationServices.Messager.MessageAsync( Wording.Business.grilleSwitchTitle,
                                                                             Wording.Business.grilleSwitchMessage,
                                                                             Wording.Skeleton.yes,
                                                                             Wording.Skeleton.no );
                        if ( result )
                        {
                            await SetCurrentGrille( grille );
                        } else break;
                    }

                    // The control point must match both the reserve's control point id and the id
                    // of the piece that was found.
                    var ptcVM = SelectedGrilleChantier.ListElements.OfType< PointControleChantierViewModel >()
                                                      .FirstOrDefault( p =>
                                                            p.PointControleChantier?.PointControleId ==
                                                           resVM.ModelGDC.PointControleId
                                                        && p.PointControleChantier?.PieceChantierId == piece.Id );

                    if ( ptcVM != null )
                    {
                        await NavigateToPtc( ptcVM );
                    }
                    else
                    {
                        // When the point is not among the listed elements, the user is asked
                        // whether to switch. On yes, the grille's first piece is selected and the
                        // search runs again.
                        var result = await ApplicationServices.Messager.MessageAsync( string.Empty,
                                                                                      Wording.Business
                                                                                         .seePointControleSwitch,
                                                                                      Wording.Skeleton.yes,
                                                                                      Wording.Skeleton.no );
                        if ( result )
                        {
                            SelectedGrilleChantier.SetSelectedPieceChantier( SelectedGrilleChantier
                                                                                .PiecesChantier.First() );
                            var finalPtcVM =
                                SelectedGrilleChantier.ListElements.OfType< PointControleChantierViewModel >()
                                                      .FirstOrDefault( p =>
                                                           p.PointControleChantier?.PointControleId ==
                                                           resVM.ModelGDC.PointControleId
                                                        && p.PointControleChantier?.PieceChantierId == piece.Id );
                            if ( finalPtcVM != null )
                                await NavigateToPtc( finalPtcVM );
                        }
                    }

                    // The search stops at the first grille that contains the piece, whether or not
                    // navigation happened. If no grille has it, nothing happens.
                    break;
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Does nothing while the checklist is shown or when no control point is remembered. In the
        /// checklist case the remembered point is kept.
        /// </summary>
        private async Task GoBackToPtcIfNeeded()
        {
            if ( _goBackToThisPtc != null && CurrentMode != GrilleMultiPageMode.CheckList )
            {
                IsLoading = true;
                // The remembered point is found in the current grille by comparing
                // PointControleChantier with ==.
                var ptcVM = SelectedGrilleChantier.ListElements.OfType< PointControleChantierViewModel >()
                                             .FirstOrDefault( p => p.PointControleChantier == _goBackToThisPtc.PointControleChantier );

                await NavigateToPtc( ptcVM );
                _goBackToThisPtc = null;
                IsLoading        = false;
            }
        }

        /// <summary>
        /// The reserves panel is opened only if the point has reserves. The scroll target is set
        /// after the page switch, so the checklist is showing when the view reacts.
        /// </summary>
        private async Task NavigateToPtc( PointControleChantierViewModel ptcVM )
        {
            ptcVM.IsReservesPanelOpened = ptcVM.HasReserves;
            ptcVM.NeedToBeOpened        = true;
            await SwitchToPage( GrilleMultiPageMode.CheckList );
            // The setter raises a notification even when the same point is set again, so a
            // repeated scroll still fires.
            ItemToScrollTo = ptcVM;
        }

        /// <summary>
        /// Asks for confirmation, then deletes every item of the reserve on all plans and reports
        /// how it went.
        /// </summary>
        private async Task RemoveAllPoi( string idReserve )
        {
            var result = await ApplicationServices.Messager.MessageAsync( Wording.Skeleton.confirm,
                                                                          Wording.Business.removePoisConfirm,
                                                                          Wording.Skeleton.ok,
                                                                          Wording.Skeleton.cancel );
            if ( result )
            {
                // This loads plans and items on first use, so the search covers the reserve's
                // items on every plan.
                await LoadPlansAsync();
                var pois = PositionnableItems
                          .Where( poiVM => string.Equals( poiVM.Model.IdReserve, idReserve ) ).ToList();
                if ( pois.Any() )
                {
                    foreach ( var poi in pois )
                    {

                        await RemovePoi( poi );
                        PositionnableItems.Remove( poi );
                    }

                    SegmentAnalyticsService.TrackMoveDefect( DefectMoveType.GdcDeleteAll );
                    await NotificationPopup.LaunchNewNotificationAsync( Wording.Business.removePoisSucceeded, NotificationMode.Success, 4000 );
                  
                }
                else
                {
                    await NotificationPopup.LaunchNewNotificationAsync( Wording.Business.removePoisFailedNone, NotificationMode.Info, 4000 );
                }
            }
        }
        /// <summary>
        /// Removes only this reserve's item on the selected plan, after confirmation.
        /// </summary>
        private async Task RemoveCurrentPoi( ReserveGdcItemViewModel resVM )
        {
            var result = await ApplicationServices.Messager.MessageAsync( Wording.Skeleton.confirm,
                                                                          Wording.Business.removePoiConfirm,
                                                                          Wording.Skeleton.ok,
                                                                          Wording.Skeleton.cancel );
            if ( result )
            {
                // Matches on both the selected plan id and the reserve id. If no item matches,
                // nothing is deleted.
                var poiVM = PositionnableItems
                           .FirstOrDefault( poi => string.Equals( poi.Model.IdPlan, SelectedPlan.Plan.Id )
                             && string.Equals( poi.Model.IdReserve, resVM.Model.Id ) );
                if ( poiVM != null )
                {
                    await RemovePoi( poiVM );
                    PositionnableItems.Remove( poiVM );
                }
            }
        }

        /// <summary>
        /// The model is deleted first, then its removal is saved.
        /// </summary>
        private async Task RemovePoi( PositionnableItemViewModel poiVM )
        {
            await poiVM.Model.DeleteAsync();
            await poiVM.Model.SaveForRemove();
        }

        /// <summary>
        /// Lets the user pick a new control point for the reserve, then relinks the reserve if a
        /// point was chosen.
        /// </summary>
        private async Task SelectPtc( ReserveGdcItemViewModel resVM )
        {
            // A fresh helper is created so that no earlier selection carries over.
            PtcSelector = new PtcSelectorHelper();

            await PtcSelector.LoadAsync( resVM.ModelGDC, _bien );
            await PtcSelector.StartAsync();

            IsLoading = true;
            // Without a chosen reference, the reserve keeps its current link.
            if ( PtcSelector.SelectedPointControle?.Reference != null )
            {
                await UpdatePtcForReserve( resVM, PtcSelector.SelectedPointControle.Reference.PointControleId, PtcSelector.SelectedPointControle.Reference.PieceChantierId );
            }

            IsLoading = false;
        }

        /// <summary>
        /// Moves a reserve from its current control point to the given one, updating both points in
        /// the selected grille.
        /// </summary>
        private async Task UpdatePtcForReserve( ReserveGdcItemViewModel resVM, string pointControleId, string pieceChantierId )
        {
            // Linking to the same point and piece does nothing, so no save happens.
            if ( resVM.ModelGDC.PointControleId == pointControleId && resVM.ModelGDC.PieceChantierId == pieceChantierId )
                return;

            var previousPtcId        = resVM.ModelGDC.PointControleId;
            var previousPieceChantierId = resVM.ModelGDC.PieceChantierId;

            var ptcs = SelectedGrilleChantier.GetAllPointControle();

            // Only control points of the selected grille are searched for the old and new links.
            if ( !string.IsNullOrEmpty( previousPtcId ) )
            {
                var previousPtc = ptcs.FirstOrDefault( p =>
                                                           p.PointControleChantier?.PieceChantierId == previousPieceChantierId
                                                        && p.PointControleChantier?.PointControleId == previousPtcId );
                if ( previousPtc != null )
                {
                    // The piece is saved only when unlinking reports a change.
                    if ( previousPtc.UnlinkItem( resVM.ModelGDC.Id ) )
                    {
                        var pieceChantier = await previousPtc.PointControleChantier.GetPieceChantierAsync();
                        await pieceChantier.Save();
                    }

                    previousPtc.RefreshList();
                    previousPtc.IsReservesPanelOpened = false;
                }
            }

            // The reserve model is saved before the new point's list is refreshed, so the list
            // reads the updated link.
            resVM.ModelGDC.PointControleId   = pointControleId;
            resVM.ModelGDC.PieceChantierId = pieceChantierId;
            await resVM.Model.Save();

            // The new point is refreshed, its reserves panel opened and the checklist scrolled to
            // it.
            var ptc = ptcs.FirstOrDefault( p =>
                                               p.PointControleChantier?.PieceChantierId == pieceChantierId
                                            && p.PointControleChantier?.PointControleId == pointControleId );
            if ( ptc != null )
            {
                ptc.RefreshList();
                ptc.IsReservesPanelOpened = true;
                ItemToScrollTo            = ptc;
            }

            // A reserve that had no control point before gets its first matching filtered item on
            // the selected plan refreshed.
            if ( string.IsNullOrEmpty( previousPtcId ) )
            {
                var poiSupport = SelectedPlan?.FilteredPositionnableItems?.FirstOrDefault( poiVM =>
                                       string.Equals( resVM.Model.Id,                                   poiVM.ReserveVM.Model.Id ) );

                if ( poiSupport != null )
                    await poiSupport.RefreshAsync();
            }
        }

        /// <summary>
        /// Flips the add-mode panel. The property setter then refreshes the glyph, the button
        /// visibility and the plan-switch commands.
        /// </summary>
        private void OpenCloseMessage( )
        {
            AddModeButtonsVisible = !AddModeButtonsVisible;
        }

        /// <summary>
        /// Reloads the current grille against Reserves. It is passed as the callback of the
        /// composition editor so that edits appear in the checklist.
        /// </summary>
        private async Task RefreshCurrentGrille()
        {
            IsLoading = true;
            await SelectedGrilleChantier.LoadAsync( Reserves );
            IsLoading = false;
        }

        /// <summary>
        /// Sets every point of the current grille to the given value. Without a selected grille
        /// only the loading flag changes.
        /// </summary>
        private async Task CheckAllPointsControleAsync( ConformeValue conformeValue )
        {
            IsLoading = true;
            if ( SelectedGrilleChantier != null )
                await SelectedGrilleChantier.SetAllPointsControle( conformeValue );
            IsLoading = false;
        }

        /// <summary>
        /// Opens the composition editor for the current grille, loading its data before the popup
        /// is pushed.
        /// </summary>
        private async Task OpenSelectedGroupEditor()
        {
            if ( SelectedGrilleChantier != null )
            {
                var grilleCompoVM =
                    new GrillePieceCompositionViewModel( Chantier, SelectedGrilleChantier.GrilleChantier,
                                                         RefreshCurrentGrille );
                await grilleCompoVM.LoadAsync();
                await DisplayPopupService.Instance.PushPopupAsync( new GrilleCompositionPopup( grilleCompoVM ) );
            }
        }

        #region Load - initialization

        /// <summary>
        /// Makes a grille current and remembers it in the navigation backup, so the next visit can
        /// restore it.
        /// </summary>
        private async Task SetCurrentGrille( GrilleCotationChantierViewModel gVM )
        {
            // Writing the field directly skips the setter's guard and loading flag. The setter and
            // InitializeGrillesAsync both route through here.
            _selectedGrilleChantier = gVM;
            await _selectedGrilleChantier.LoadAsync( Reserves );
            OnPropertyChanged( nameof( SelectedGrilleChantier ) );

            // Runs on a background task that is not awaited, so this method can return before the
            // backup is updated. SaveAsync saves the backup, and InitializeGrillesAsync reads the
            // id back.
            var _ = Task.Run( async () =>
            {
                var navBu  = await _bien.GetNavigationBackupAsync().NoSync();
                var grilleC = await gVM.GrilleChantier.GetGrilleAsync().NoSync();
                navBu.SetLastGrille( grilleC.Id );
            } );
        }

        /// <summary>
        /// Null is ignored. Measure notifications come only from the plan that is current.
        /// </summary>
        public async Task SetCurrentPlan( PlanGdcViewModel planVM )
        {
            if ( planVM != null )
            {
                IsLoading = true;

                // The previous plan's PDF is unloaded and its measure handler removed before the
                // field changes.
                if ( SelectedPlan != null )
                {
                    await SelectedPlan.UnloadPdfAsync();
                    SelectedPlan.IsInMeasureModeChanged -= new EventHandler( _isInMeasureModeChangedManager.Handler );
                }

                // The field is set and the change notified before InitAsync, so the view binds to
                // the new plan while it initialises.
                _selectedPlan = planVM;
                SelectedPlan.IsInMeasureModeChanged += new EventHandler( _isInMeasureModeChangedManager.Handler );
                OnPropertyChanged( nameof( SelectedPlan ) );

                await planVM.InitAsync();

                // Carries the last viewer size over to the new plan's translation helper.
                SelectedPlan.PlanTranslationHelper.ViewerWidth  = ViewerWidth;
                SelectedPlan.PlanTranslationHelper.ViewerHeight = ViewerHeight;

                SwitchToNextPlanCommand.ChangeCanExecute();
                SwitchToPreviousPlanCommand.ChangeCanExecute();
                OpenPlanInfosCommand.ChangeCanExecute();
                OnPropertyChanged( nameof( PlanInputMessage ) );
                OnPropertyChanged( nameof( ShowAddButton ) );

                IsLoading = false;
            }
        }

        /// <summary>
        /// For example, with plans [A, B, C] and B selected (index 1), next selects C (index 2) and
        /// previous selects A (index 0).
        /// </summary>
        private async Task SwitchToNextPreviousPlan( bool toNext = true )
        {
            if ( toNext )
            {
                if ( SelectedPlanHasNext() )
                {
                    // HasNext was checked just before, so the index is within range.
                    var selectedNextIndex = Plans.IndexOf( SelectedPlan ) + 1;
                    await SetCurrentPlan( Plans[ selectedNextIndex ] );
                }
            }
            else
            {
                if ( SelectedPlanHasPrevious() )
                {
                    var selectedPreviousIndex = Plans.IndexOf( SelectedPlan ) - 1;
                    await SetCurrentPlan( Plans[ selectedPreviousIndex ] );
                }
            }
        }

        /// <summary>
        /// IndexOf returns -1 when no plan is selected, so index 0 makes this true whenever Plans
        /// has any item.
        /// </summary>
        private bool SelectedPlanHasNext()
        {
            if ( Plans != null )
            {
                // For example, with 3 plans and the last one (index 2) selected, index becomes 3
                // and 3 > 3 is false.
                var index = Plans.IndexOf( SelectedPlan ) + 1;

                return Plans.Count > index;
            }

            return false;
        }

        /// <summary>
        /// With no plan selected, -1 - 1 gives -2, so this returns false.
        /// </summary>
        private bool SelectedPlanHasPrevious()
        {
            if ( Plans != null )
            {
                // Index 0 gives -1, so the first plan has no previous one.
                var index = Plans.IndexOf( SelectedPlan ) - 1;

                return index >= 0;
            }

            return false;
        }

        /// <summary>
        /// Leaving add mode comes first, which drops the tap command, then the user is returned to
        /// the remembered control point.
        /// </summary>
        private async Task CancelInputMode()
        {
            IsInAddMode = false;
            await GoBackToPtcIfNeeded();
        }

        /// <summary>
        /// Starts an add on the plans, so that the next tap creates the reserve at that point.
        /// Without plans, the reserve is created with no position.
        /// </summary>
        private async Task AddNewReserve( PointControleChantierViewModel pointControle )
        {
            await LoadPlansAsync();
            if ( Plans.Any() )
            {
                // Each tap creates a reserve linked to the given control point, which may be null.
                InputModeCommand = new Command< Point >( async point =>
                {
                    await CreateNewReserve( point, pointControle );
                } );
                // Creating without a position is enabled only when the add was started from a
                // control point.
                CreateWithoutPositionCommand = new Command( async () =>
                {
                    await CreateNewReserve( null, pointControle );
                }, () => pointControle != null );
                CreateWithoutPositionCommand.ChangeCanExecute();

                _computePlanInputMessage = () => Wording.Business.addReserveMessage;
                AddModeButtonsVisible    = true;
                IsInAddMode              = true;

                // The control point is remembered only when leaving another page. After creation
                // or cancel, GoBackToPtcIfNeeded returns there.
                if ( CurrentMode != GrilleMultiPageMode.Plans )
                {
                    _goBackToThisPtc = pointControle;
                    await SwitchToPage( GrilleMultiPageMode.Plans );
                }

                OnPropertyChanged( nameof( PlanInputMessage ) );
            }
            else
            {
                // With no plan there is nothing to tap, so the user is told and the reserve is
                // created without a position.
                await ApplicationServices.Messager.MessageAsync( Wording.Skeleton.information,
                                                                 Wording.Business.noPlanNoPosition,
                                                                 Wording.Skeleton.ok );
                await CreateNewReserve( null, pointControle );
            }
        }

        /// <summary>
        /// Creates a reserve, optionally at a plan point, then opens either the quick wizard or the
        /// full form, depending on whether the module defines wizard fields.
        /// </summary>
        private async Task CreateNewReserve( Point? point, PointControleChantierViewModel pointControle )
        {
            // Add mode ends first, so another tap cannot start a second creation.
            IsInAddMode = false;
            IsLoading   = true;

            var resParam = await _reserveAccessService.CreateReserveAsync( Chantier, _bien.Id );

            if ( resParam is ReserveGdcModel newReserve )
            {
                // A picked note fills in the new reserve before it is linked or shown.
                if ( _importedNote != null )
                    await NoteHelper.CompleteDefectAsync( _importedNote, resParam );

                pointControle?.PointControleChantier?.AddReserveAsync( newReserve );
                var reserveVM =
                newReserve.Accept( new ReserveCreationViewModelResolver( _reserveAccessService ) );

                // The item is only built here and handed to the quick edition model.
                // AddQuickCreation later saves it through SaveCreatedPOIAsync.
                PositionnableItemModel poi = null;
                if ( point != null )
                {
                    poi = await _bien.CreatePoiAsync( SelectedPlan.Plan, newReserve, point.Value.X, point.Value.Y );
                    if ( reserveVM is ReserveGdcEditionViewModel rvm )
                                     rvm.InitCreationFields(poi);
                }

                // The quick edition model is created in both branches, because the full form is
                // built from its model when there are no wizard fields.
                ResQuickEditionVM = new ReserveGdcQuickEditionViewModel( newReserve, poi, _reserveAccessService.ModuleContext );
                var listField = await ResQuickEditionVM.GetWizardFieldsAsync();
                // With wizard fields, the inline wizard opens and receives the note's text as
                // suggestions. Otherwise the full form page is pushed.
                if ( listField.Any() )
                {
                    await ResQuickEditionVM.InitAsync();
                     CreationWizardOpened = true;
                     _resPJPopup = new ReserveQuickEditionGalery( ResQuickEditionVM );
                     ResQuickEditionVM.ListELRVM.SetTemporarySuggestions( NoteHelper.GetContentStrings( _importedNote ) );
                }
                else
                {
                    // The full form is built from a new edition model resolved from the quick
                    // model's reserve.
                    var reserveEditVM = new ReserveFormPage( new ReserveFormViewModel( ResQuickEditionVM.Model.Accept( new ReserveCreationViewModelResolver( _reserveAccessService ) ) , _reserveAccessService ) );
                    await AppViewModel.Instance.NavigateAsync( reserveEditVM, true, false );
                }

                _resPJPopup = new ReserveQuickEditionGalery( ResQuickEditionVM );
            }

            IsLoading = false;
        }

        /// <summary>
        /// Places the reserve's item at the tapped point, then records a positioning event.
        /// </summary>
        private async Task PlacePoiOnCurrentPlanOnTouch( Point point, ReserveGdcItemViewModel reserve )
        {
            await PlacePoiOnCurrentPlan( point, reserve );
            SegmentAnalyticsService.TrackMoveDefect( DefectMoveType.GdcPositioning ) ;
        }

        /// <summary>
        /// Moves this reserve's item on the selected plan, or adds a new item if the reserve has
        /// none there.
        /// </summary>
        public async Task PlacePoiOnCurrentPlan( Point point, ReserveGdcItemViewModel reserve )
        {
            // Input mode is cancelled first, which clears the tap command and may return to the
            // remembered control point.
            await CancelInputMode();

            // At most one item per reserve and plan is looked up. Its position is updated and it
            // is saved in place.
            var currentPOI = PositionnableItems.FirstOrDefault( p =>
                                                                    string.Equals( SelectedPlan.Plan.Id, p.Model.IdPlan )
                                                                 && string.Equals( p.ReserveVM.Model.Id, reserve.Model.Id ) );
            if ( currentPOI != null )
            {
                await currentPOI.Model.SetPositionAsync( point );
                await currentPOI.Model.Save();
                await currentPOI.UpdateViewModelPositionAsync();

                // Removing and re-adding the item raises collection notifications, so the plans
                // redraw it.
                PositionnableItems.Remove( currentPOI );
                PositionnableItems.Add( currentPOI );
            }
            else
            {
                // A new item is saved along with the bien, then wrapped and added so the plans
                // show it.
                var poi = await _bien.AddPoiAsync( SelectedPlan.Plan, reserve.ModelGDC, point.X, point.Y );
                await poi.Save();
                await _bien.Save();

                var poiVM = await PositionnableItemViewModel.CreateNewAsync( poi, reserve, _bien, _reserveAccessService );
                PositionnableItems.Add( poiVM );
            }

            SelectedPlan.IsReservesLongPressed = false;
        }

        /// <summary>
        /// Puts the page in add mode so that the next tap positions this reserve on the selected
        /// plan.
        /// </summary>
        private async Task PlaceReservePOI( ReserveGdcItemViewModel reserve )
        {
            InputModeCommand = new Command<Point>( async point =>
                                                   {
                                                       await PlacePoiOnCurrentPlanOnTouch(point, reserve  );                                                  
                                                   } );
            // A command that can never execute, so creating without a position is disabled while a
            // reserve is being placed.
            CreateWithoutPositionCommand = new Command( () => { }, () => false );
            CreateWithoutPositionCommand.ChangeCanExecute();
            // The message is evaluated on every read, so it reflects whether the reserve already
            // has an item on the plan shown at that moment.
            _computePlanInputMessage = () =>
            {
                var existingPoi = PositionnableItems?.FirstOrDefault( poiVM =>
                                                                    string.Equals( SelectedPlan?.Plan.Id,
                                                                                   poiVM.Model.IdPlan )
                                                                 && string.Equals( poiVM.ReserveVM.Model.Id,
                                                                                   reserve.Model.Id ) );
                return existingPoi == null ? Wording.Business.addPoiToPlan : Wording.Business.updateReservePosition;
            };
            IsInAddMode = true;

            await SwitchToPage( GrilleMultiPageMode.Plans );
            OnPropertyChanged( nameof( PlanInputMessage ) );
        }

        /// <summary>
        /// For example, with a filter bridge that is not filtering and a search of spaces, this
        /// returns false. A search of "abc" makes it true.
        /// </summary>
        private bool CanDeleteFilter()
        {
            return _filter != null && ( _filter.IsFiltering || !string.IsNullOrWhiteSpace( _filter.SearchValue ) );
        }

        /// <summary>
        /// Clears the filters and search, then rebuilds the reserves and items. A cancellation is
        /// swallowed, and loading is cleared either way.
        /// </summary>
        private async Task DeleteFilterAsync()
        {
            IsLoading = true;
            try
            {
                _filter.ResetAllFilters();
                await InitializeReservesAsync();
                // Items are rebuilt after the reserves, because LoadPoisAsync keeps only items
                // whose reserve is still listed.
                await LoadPoisAsync();
            }
            catch ( OperationCanceledException )
            {
                //Empty exception, do nothing
            }

            IsLoading = false;
        }

        /// <summary>
        /// Starts a measure of the given type on the selected plan. If there are no plans, the user
        /// is told instead.
        /// </summary>
        private async Task OpenMeasureMode( MeasureType type )
        {
            await LoadPlansAsync();
            if ( Plans.Any() )
            {
                // Add mode and a running quick creation are ended first, since either one blocks
                // measure mode.
                if ( IsInAddMode )
                {
                    IsInAddMode = false;
                }

                // Cancelling this way also asks the service to decrement the site's current
                // number.
                if ( CreationWizardOpened )
                {
                    await CancelQuickCreation();
                }

                await DisplayPopupService.Instance.CloseAllPopupAsync();

                if ( CurrentMode != GrilleMultiPageMode.Plans )
                {
                    await SwitchToPage( GrilleMultiPageMode.Plans );
                    await Task.Delay( 100 ); //Give time to swipe gesture view to be instanciated
                }

                // The element creation is started without being awaited. Opening the scale editor
                // is awaited.
                if ( SelectedPlan != null )
                {
                    SelectedPlan.IsInMeasureMode = true;
                    SelectedPlan.MeasureViewModel.CreateElementFromTypeAsync( type );
                    await SelectedPlan.MeasureViewModel.OpenEditScaleIfNeeded();
                }
            }
            else
            {
                await ApplicationServices.Messager.MessageAsync( Wording.Skeleton.information,
                                                                 Wording.Business.noPlanNoMeasure,
                                                                 Wording.Skeleton.ok );
            }
        }

        /// <summary>
        /// Runs when the page is first loaded.
        /// </summary>
        protected override async Task LoadVMAsync( INavigationParameter initData, CancellationToken ct = default )
        {
            // The permission comes first, so the setter requeries every gated command before any
            // data appears.
            CanProfilEdit = await PermissionsController.CanCreateReserveAsync( Chantier, Modules.ApplicationModule.GDC, _reserveAccessService.ModuleContext );

            var cache = await Chantier.GetCachedReservesAsync();

            ReservesCache = new CachedReservesViewModel( Chantier, _reserveAccessService, cache );

            // Reserves load before the grilles inside this call. Plans load now only in full view,
            // and otherwise on first need.
            await LoadCheckListAsync();

            // In full view the plans panel is visible from the start, so its data is needed
            // immediately.
            if ( ShouldBeFullView )
            {
                await LoadPlansAsync();
            }
        }

        /// <summary>
        /// Applies the actions returned by a form, or built locally, to the reserves, items and
        /// control points shown here.
        /// </summary>
        protected override async Task ReverseLoadVMAsync( INavigationParameter returnedData, CancellationToken ct = default )
        {
            if ( returnedData is ReserveActionParameter rAct )
            {
                // Only GDC action items are handled, and cancelled ones are skipped.
                foreach ( var actionItem in rAct.DocumentActions )
                {
                    if ( actionItem is ReserveGdcActionItem rGdcAct && rGdcAct.Action != DocumentAction.Cancelled )
                    {
                        // Add, delete and modify need an id. The AddNext step further down is
                        // checked even when the id is empty.
                        if ( !string.IsNullOrEmpty( rGdcAct.Id ) )
                        {
                            IsLoading = true;
                            // Add, delete and modify are checked in that order. Only the first
                            // flag that matches is applied for an item.
                            if ( rGdcAct.Action.HasFlag( DocumentAction.Added ) )
                            {
                                // The reserve must still be alive in the weak reference. The
                                // second clause lets the item through when no item target comes
                                // back, so the reserve is added without an item.
                                if ( rGdcAct.DocumentReference.TryGetTarget( out var resParam )
                                     && resParam is ReserveGdcModel r
                                     && ( rGdcAct.PoiReference.TryGetTarget( out var poi ) || poi is null ) )
                                {
                                    await RefreshAfterReserveCreation( r, poi );
                                    await GoBackToPtcIfNeeded();
                                }
                            }
                            else if ( rGdcAct.Action.HasFlag( DocumentAction.Deleted ) )
                            {
                                // Removes the reserve row and all of its items on every plan.
                                if ( rGdcAct.DocumentReference.TryGetTarget( out var resParam )
                                     && resParam is ReserveGdcModel deletedReserve )
                                {
                                    var reserveVM =
                                        Reserves.FirstOrDefault( r => r.Model.Id.Equals( rGdcAct.Id ) );
                                    if ( reserveVM != null )
                                    {
                                        Reserves.Remove( reserveVM );
                                        var positionnableItemVM =
                                            PositionnableItems.Where( poiVM => string.Equals( poiVM.Model.IdReserve, deletedReserve.Id ) ).ToList();
                                        foreach ( var poi in positionnableItemVM )
                                            PositionnableItems.Remove( poi );
                                    }
                                }
                            }
                            else if ( rGdcAct.Action.HasFlag( DocumentAction.Modified ) )
                            {
                                // The reserve is checked again against the active filters, because
                                // an edit can take it out of the filtered list.
                                if ( rGdcAct.DocumentReference.TryGetTarget( out var resParam )
                                     && resParam is ReserveGdcModel modifiedReserve )
                                {
                                    var reserveVM =
                                        Reserves.FirstOrDefault( r => r.Model.Id.Equals( modifiedReserve.Id ) );
                                    if ( reserveVM != null )
                                    {
                                        // The result is null when there is no filter bridge. In
                                        // that case the reserve is kept and its items are
                                        // refreshed.
                                        var resFiltered = _filter?.ReservesFiltersService.ApplyFiltersToReserves( new List< ReserveItemViewModel >() { reserveVM }, _filter.FiltersVM.Filters );

                                        // An edited reserve that no longer matches the filters is
                                        // removed, together with its items.
                                        if ( resFiltered != null && !resFiltered.Any() )
                                        {
                                            Reserves.Remove( reserveVM );
                                            var positionnableItemVM =
                                                PositionnableItems.Where( poiVM => string.Equals( poiVM.Model.IdReserve, modifiedReserve.Id ) ).ToList();
                                            foreach ( var poi in positionnableItemVM )
                                                PositionnableItems.Remove( poi );
                                        }
                                        else
                                        {
                                            // Otherwise each of the reserve's items is refreshed,
                                            // so the plans show its new state.
                                            foreach ( var poiVM in PositionnableItems.Where( poi =>
                                               poi.Model.IdReserve.Equals( rGdcAct.Id ) ) )
                                            {
                                                await poiVM.RefreshAsync();
                                            }
                                        }
                                    }

                                    // The control point the reserve now points to is refreshed in
                                    // the current grille, and so is its row there.
                                    var ptcVM =
                                        SelectedGrilleChantier.ListElements.OfType<
                                                PointControleChantierViewModel >()
                                               .FirstOrDefault( p =>
                                                    p.PointControleChantier?.PieceChantierId ==
                                                    modifiedReserve.PieceChantierId
                                                 && p.PointControleChantier?.PointControleId ==
                                                    modifiedReserve.PointControleId );
                                    ptcVM?.RefreshList();
                                    ptcVM?.Reserves?.View?.FirstOrDefault( r => r.Model.Id.Equals( rGdcAct.Id ) )?.Refresh();

                                    // When the action carries the old piece and point ids, the
                                    // former control point is refreshed too, so it drops the
                                    // reserve.
                                    if ( !string.IsNullOrEmpty( rGdcAct.OldPieceId ) &&
                                         !string.IsNullOrEmpty( rGdcAct.OldPTCId ) )
                                    {
                                        var oldPtcVM = SelectedGrilleChantier.GetAllPointControle().FirstOrDefault(
                                                                                                                   ptcC => string.Equals(
                                                                                                                       rGdcAct.OldPieceId,
                                                                                                                       ptcC.PointControleChantier
                                                                                                                          .PieceChantierId ) &&
                                                                                                                    string.Equals( rGdcAct.OldPTCId,
                                                                                                                                   ptcC
                                                                                                                                      .PointControleChantier
                                                                                                                                      .PointControleId ) );
                                        oldPtcVM?.RefreshList();
                                    }

                                    // Reserves whose PreviousReserveId is this reserve are
                                    // refreshed, along with the first item of each.
                                    if ( rGdcAct.Action.HasFlag( DocumentAction.RefreshNext ) &&
                                         rGdcAct.DocumentReference.TryGetTarget( out var resParam2 ) )
                                    {
                                        if ( resParam2 != null )
                                        {
                                            var resVMS = Reserves.Where( r => r.Model.PreviousReserveId == resParam2.Id ).ToList();
                                            foreach ( var item in resVMS )
                                            {
                                                item.Refresh();
                                                var poisVM =
                                                    PositionnableItems
                                                       .FirstOrDefault( poiVM =>
                                                                            string.Equals( poiVM.Model.IdReserve,
                                                                                item.Model.Id ) );
                                                if ( poisVM != null )
                                                {
                                                    await poisVM.RefreshAsync();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            IsLoading = false;
                        }

                        // AddNext creates a follow-up reserve and opens the quick wizard for it,
                        // using the plan of the source reserve's item when there is one.
                        if ( rGdcAct.Action.HasFlag( DocumentAction.AddNext )
                             && rGdcAct.DocumentReference.TryGetTarget( out var resAct ) )
                        {
                            IsLoading = true;

                            // The item target may be missing. The plan stays null then, and the
                            // service is called without one.
                            rGdcAct.PoiReference.TryGetTarget( out var poiMod );
                            PlanModel plan = null;
                            if ( poiMod != null )
                            {
                                plan = await LazySerialization.GetAsync< PlanModel >( poiMod.IdPlan );
                            }

                            // The service returns the new reserve, plus an optional point and plan
                            // to place it on.
                            var tuple =
                                await _reserveAccessService.CreateReserveSuivanteAsync( Chantier, resAct, plan );
                            if ( tuple.Item1 is ReserveGdcModel res )
                            {
                                PositionnableItemModel newPoi = null;
                                // An item is created only when both the point and the plan are
                                // returned.
                                if (tuple.Item2 != null && tuple.Item3 != null)
                                    newPoi = await _bien.CreatePoiAsync(tuple.Item3, res, tuple.Item2.Value.X, tuple.Item2.Value.Y);

                                ResQuickEditionVM = new ReserveGdcQuickEditionViewModel( res, newPoi, _reserveAccessService.ModuleContext ); 
                                await ResQuickEditionVM.InitAsync();

                                CreationWizardOpened = true;
                                _resPJPopup = new ReserveQuickEditionGalery( ResQuickEditionVM );

                                SegmentAnalyticsService.TrackCreationWizard( DefectCreationType.AddNext );
                            }

                            IsLoading = false;
                        }
                    }
                }
            }

            // If any action asks for it, the pending arrows of the selected plan are reloaded,
            // after all items have been processed.
            if ( returnedData != null && returnedData is ReserveActionParameter r4
                                          && r4.DocumentActions.Any( r => r.Action.HasFlag( DocumentAction.RefreshPendingArrows ) )
                                          && SelectedPlan != null )
            {
                await SelectedPlan.LoadPendingArrows();
            }
        }

        /// <summary>
        /// Adds the row for a newly created reserve and, if it has one, its item on the plans.
        /// </summary>
        protected async Task RefreshAfterReserveCreation( ReserveGdcModel addedReserve, PositionnableItemModel poi )
        {
            // The row is given SelectReserveCommand, so tapping it opens the same sheet as the
            // other rows.
            var reserveVM                  = new ReserveGdcItemViewModel( addedReserve, _reserveAccessService.ModuleContext, SelectReserveCommand );
            await reserveVM.LoadAsync();
            Reserves.Add( reserveVM );

            // A reserve created without a position gets no item.
            if ( poi != null )
            {
                var poiVM = await PositionnableItemViewModel.CreateNewAsync( poi, reserveVM, _bien, _reserveAccessService );
                PositionnableItems.Add( poiVM );
            }
        }

        /// <summary>
        /// Reserves must load first, because InitializeGrillesAsync loads the current grille
        /// against Reserves.
        /// </summary>
        protected async Task LoadCheckListAsync()
        {
            await InitializeReservesAsync();
            await InitializeGrillesAsync();
        }

        /// <summary>
        /// Builds the plan view models once, sorted by name, and selects the first one.
        /// </summary>
        protected async Task LoadPlansAsync()
        {
            if ( !_plansLoaded )
            {
                // Items are loaded first, because every plan view model receives the shared
                // PositionnableItems collection.
                await LoadPoisAsync();
                var plans = new List< PlanGdcViewModel >();
                // Plan models and view models are built on a background task into a local list.
                // The bound collection is filled afterwards on the caller's context.
                await Task.Run( async () =>
                {
                    foreach ( var plan in await _bien.GetChildrenOfTypeAsync< PlanModel >() )
                    {
                        var planVM = new PlanGdcViewModel( Chantier, plan, PositionnableItems, this, _reserveAccessService );

                        // The helper's first callback stores where the document should move to.
                        // The second one supplies the current PDF exporter each time it is read.
                        planVM.PlanTranslationHelper = new PlanTranslationHelper( p =>
                        {
                            planVM.PointToMoveDocumentTo = p;
                        }, () => CurrentPDFInfosExporter );
                        plans.Add( planVM );
                    }
                } );
                // Clearing before the fill keeps the collection to exactly the plans found.
                Plans.Clear();
                Plans.AddRange( plans.OrderBy( x => x.Nom ) );

                // With no plans this passes null, which SetCurrentPlan ignores.
                await SetCurrentPlan( Plans.FirstOrDefault() );

                // The flag is set even when no plan was found, so later calls do not search again.
                _plansLoaded = true;
            }
        }

        /// <summary>
        /// Builds the grille view models, sorted by name, and reselects the grille remembered in
        /// the navigation backup.
        /// </summary>
        protected async Task InitializeGrillesAsync()
        {
            var grilles  = new List< GrilleCotationChantierViewModel >();
            var navBu    = await _bien.GetNavigationBackupAsync().Sync();
            // The remembered value is a grille reference id, as stored by SetCurrentGrille. A
            // missing backup gives null, so no grille matches.
            var lastGrilleRefId = navBu?.GetLastGrilleId();
            GrilleCotationChantierViewModel lastSelectedGrilleChantier = null;
            await Task.Run( async () =>
            {
                foreach ( var grille in await _bien.GetAllGrillesChantierAsync().NoSync() )
                {
                    var grilleRef = await grille.GetGrilleAsync().NoSync();
                    var grilleVM  = new GrilleCotationChantierViewModel( Chantier, grilleRef.Nom, grille, _reserveAccessService.ModuleContext, navBu, AddReserveCommand, LinkItemCommand );

                    // Grilles are matched by their reference id, not by the site grille's own id.
                    if ( string.Equals( grilleRef.Id, lastGrilleRefId ) )
                    {
                        lastSelectedGrilleChantier = grilleVM;
                    }

                    grilles.Add( grilleVM );
                }
            } ).Sync();
            // AddRange appends to GrillesChantier, in name order.
            GrillesChantier.AddRange( grilles.OrderBy( g => g.Nom ) );

            // If the remembered grille is no longer present, the first grille is selected. With no
            // grilles, none is selected.
            var grilleToSelect = lastSelectedGrilleChantier ?? GrillesChantier.FirstOrDefault();
            if ( grilleToSelect != null )
                await SetCurrentGrille( grilleToSelect );
        }

        /// <summary>
        /// Rebuilds Reserves from the service, then applies the filter bridge's filters, search and
        /// sort, in that order.
        /// </summary>
        protected async Task InitializeReservesAsync()
        {
            var reservesList = new List< ReserveGdcItemViewModel >();
            await Task.Run( async () =>
            {
                // Reserves start in ascending number order. Each row is fully loaded before it is
                // added to the list.
                foreach ( var reserve in ( await _reserveAccessService.GetReservesAsync( Chantier, _bien ).NoSync() ).OrderBy( e => e.Number ) )
                {
                    var reserveVM = new ReserveGdcItemViewModel(
                                                                reserve as ReserveGdcModel, _reserveAccessService.ModuleContext, SelectReserveCommand );
                    await reserveVM.LoadAsync();
                    reservesList.Add( reserveVM );
                }

                // Every step is skipped when there is no bridge or the bridge has no reserve list.
                if ( _filter != null && _filter.Reserves != null )
                {
                    // Filters are applied first, so the search and the sort only see reserves that
                    // passed them.
                    if ( _filter.IsFiltering )
                    {
                        reservesList = _filter.ReservesFiltersService
                                              .ApplyFiltersToReserves( reservesList, _filter.FiltersVM.Filters ).Cast< ReserveGdcItemViewModel >().ToList();
                    }

                    // The search runs on the filtered list, and its result replaces that list.
                    if ( !string.IsNullOrEmpty( _filter.SearchValue ) )
                    {
                        reservesList = ( await _filter.SortSearchViewModel
                                                                .FilterListOnSearchAsync( reservesList.Cast< ReserveItemViewModel >().ToList(), _filter.SearchValue ).NoSync() ).Cast<
                            ReserveGdcItemViewModel >().ToList();
                    }

                    // Sorting uses the first sorted column and replaces the number order.
                    if ( _filter.IsSorting )
                    {
                        var sortedColumn = _filter.SortSearchViewModel.GetAllColumns().First( c => c.IsSorted );
                        reservesList = _filter.SortSearchViewModel.SortList( reservesList.ToList(), sortedColumn.SortState, sortedColumn.Field ).Select( r => r as ReserveGdcItemViewModel ).ToList();
                    }
                }
            } ).Sync();

            // The bound collection is replaced only once the whole list is ready.
            Reserves.Clear();
            Reserves.AddRange( reservesList );
            DeleteFilterCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Rebuilds the plan items from the bien, keeping only items linked to a listed reserve and
        /// placed within their plan.
        /// </summary>
        public async Task LoadPoisAsync()
        {
            var positionnableItemsList = new List< PositionnableItemViewModel >();
            await Task.Run( async () =>
            {
                // Items with no reserve id are skipped. Items whose reserve is filtered out of
                // Reserves are skipped too.
                foreach ( var poi in ( await _bien.GetPositionnablesAvailableAsync() ).Where( p => !string.IsNullOrWhiteSpace( p.IdReserve ) ) )
                {
                    var reserveVM = Reserves.FirstOrDefault( reserve => string.Equals( poi.IdReserve, reserve.Model.Id ) );
                    if ( reserveVM != null )
                    {
                        var poiVM = await PositionnableItemViewModel.CreateNewAsync( poi, reserveVM, _bien, _reserveAccessService );
                        // Items the model reports as out of plan are left out.
                        if (await poiVM.Model.GetIsOutOfPlanAsync() == false)
                            positionnableItemsList.Add( poiVM );
                    }
                }
            } );

            // The collection is replaced in place, so the plans keep their reference to it.
            PositionnableItems.Clear();
            PositionnableItems.AddRange( positionnableItemsList );
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves each grille, then the bien, then its navigation backup, which holds the last
        /// selected grille.
        /// </summary>
        protected async Task SaveAsync()
        {
            foreach ( var grille in GrillesChantier )
            {
                await grille.SaveAsync().NoSync();
            }
            await _bien.Save().NoSync();
            // The backup is fetched again here and saved.
            await ( await _bien.GetNavigationBackupAsync().NoSync() ).Save().NoSync();
        }

        /// <summary>
        /// Lets each grille clean up its local data.
        /// </summary>
        protected async Task CleanLocalIfNecessaryAsync()
        {
            foreach ( var grille in GrillesChantier )
            {
                await grille.CleanLocalIfNecessaryAsync().NoSync();
            }
        }

        /// <summary>
        /// Runs when leaving the page: it saves, cleans up, releases the plan and disposes.
        /// </summary>
        protected override async Task BeforeNavigateBackAsync()
        {
            await SaveAsync().NoSync();

            await CleanLocalIfNecessaryAsync().NoSync();

            if ( SelectedPlan != null )
            {
                // The PDF is unloaded on the main thread, and that work is not awaited.
                MainThread.BeginInvokeOnMainThread( async () => await SelectedPlan.UnloadPdfAsync().NoSync() );

                SelectedPlan.IsInMeasureModeChanged -= new EventHandler( _isInMeasureModeChangedManager.Handler );
            }

            // Dispose runs after saving, so the view models are still complete while they are
            // saved.
            Dispose();
        }
        #endregion

        #region Puzzle panel
        /// <summary>
        /// Saves the reserve created in the quick wizard, then adds it to the page through the same
        /// path a returned form uses.
        /// </summary>
        private async Task AddQuickCreation()
        {
            IsLoading = true;
            var newReserve = ResQuickEditionVM.Model as ReserveGdcModel;
            // First history entries are added before the reserve is saved. The item is saved
            // through the quick edition model before the reserve and the bien.
            newReserve.AddFirstHistoElements();

            var poiModel = await ResQuickEditionVM.SaveCreatedPOIAsync( _bien );
            await ResQuickEditionVM.SaveSuggestionsAsync();
            await newReserve.Save();
            await _bien.Save();

            // Closing the wizard also discards the picked note.
            CreationWizardOpened = false;

            var rAct = new ReserveActionParameter(new List< ReserveActionItem >(2)
            {
                new ReserveGdcActionItem( newReserve, newReserve.IdBien, poiModel, null, null,
                                               DocumentAction.Added ),
            } );

            // The Added action is recorded in the returned-data history, then applied here, as
            // CreateReserveFromCopyAsync does.
            AppViewModel.Instance.ReturnedDataHistory.Add( rAct );

            // This adds the new row and its item.
            await ReverseLoadVMAsync( rAct );
            IsLoading = false;
        }

        /// <summary>
        /// Moves the quick creation to the full form, carrying over the note's suggestions and any
        /// pending item.
        /// </summary>
        private async Task LaunchFullCreation()
        {
            var vm = ResQuickEditionVM.ModelGDC.Accept( new ReserveCreationViewModelResolver( _reserveAccessService ) );

            if ( vm is ReserveGdcEditionViewModel gdcRes )
            {
                // The suggestions are taken before the wizard closes, since closing it clears
                // _importedNote.
                gdcRes.SetTemporarySuggestions( NoteHelper.GetContentStrings( _importedNote ) );
                if ( ResQuickEditionVM.ToCreatePOI != null )
                {
                    gdcRes.InitCreationFields( ResQuickEditionVM.ToCreatePOI );
                }
            }

            var reserveEditVM = new ReserveFormPage( new ReserveFormViewModel( vm, _reserveAccessService, null ) );

            await AppViewModel.Instance.NavigateAsync( reserveEditVM, true );

            // The wizard is closed after the form page has been pushed.
            CreationWizardOpened = false;
        }

        /// <summary>
        /// Abandons a quick creation, so the service is asked to decrement the site's current
        /// number, then the user is returned to the remembered control point.
        /// </summary>
        protected async Task CancelQuickCreation()
        {
            CreationWizardOpened = false;

            // With no service, only the wizard closes and the return to the control point happens.
            if ( _reserveAccessService != null )
                await _reserveAccessService.DecrementCurrentNumberAsync( Chantier );

            await GoBackToPtcIfNeeded();
        }

        /// <summary>
        /// Switches between checklist and plans. Nothing happens in full view, where both are
        /// shown.
        /// </summary>
        private async Task SwitchToPage( GrilleMultiPageMode mode )
        {
            // Loading is shown even when the mode is unchanged. In that case it is set and cleared
            // with nothing else done.
            if ( !ShouldBeFullView )
            {
                IsLoading = true;
                // Only a real change of mode runs the work below.
                if ( CurrentMode != mode )
                {
                    CurrentMode = mode;

                    // Entering plan mode loads the plans. If none exist, UpdatePlansMode falls
                    // back to the checklist.
                    if ( mode == GrilleMultiPageMode.Plans )
                    {
                        await UpdatePlansMode();
                    }
                    else
                    {
                        // The checklist cannot host add or measure mode, so both end here.
                        IsInAddMode = false;
                        if ( SelectedPlan != null )
                        {
                            SelectedPlan.IsInMeasureMode = false;
                        }
                    }

                    //Force refresh for ShouldBeFullView
                    UpdateDisplaySettings();
                }

                IsLoading = false;
            }
        }

        /// <summary>
        /// Raises a notification for every layout value derived from ShouldBeFullView, so bindings
        /// re-read the orientation and the current mode.
        /// </summary>
        public void UpdateDisplaySettings()
        {
            OnPropertyChanged( nameof( ShouldBeFullView ) );
            OnPropertyChanged( nameof( PlansGridLength ) );
            OnPropertyChanged( nameof( PlansDisplayed ) );
            OnPropertyChanged( nameof( ChecklistDisplayed ) );
            OnPropertyChanged( nameof( ChecklistGridLength ) );
            OnPropertyChanged( nameof( PlansGridLength ) );
        }

        /// <summary>
        /// Loads plans for plan mode. Without any plan, the user is told and the page goes back to
        /// the checklist.
        /// </summary>
        public async Task UpdatePlansMode()
        {
            await LoadPlansAsync();
            if ( !Plans.Any() )
            {
                await ApplicationServices.Messager.MessageAsync( Wording.Skeleton.information,
                                                                 Wording.Business.noPlanMessage,
                                                                 Wording.Skeleton.ok );
                // Assigning CurrentMode directly skips SwitchToPage, which may be the caller.
                CurrentMode = GrilleMultiPageMode.CheckList;
                IsInAddMode       = false;
            }
        }

        /// <summary>
        /// Shows the attachment gallery built for the current quick creation.
        /// </summary>
        public async Task AddQuickPhotoAsync()
        {
            await DisplayPopupService.Instance.ShowPopupAsync( _resPJPopup );
        }


        #endregion

        /// <summary>
        /// Opens the reserve list for the same site and bien, passing on the filter bridge so
        /// filters and search carry over. Derived classes can override it.
        /// </summary>
        public virtual Task SwitchToReservesAsync()
        {
            var rlPage = new ReservesListPage( new ReservesListViewModel( _reserveAccessService, Chantier, _bien, new ReserveListToBienNavPresenter( Chantier, _bien, _reserveAccessService ), _filter ), true );
            return AppViewModel.Instance.NavigateAsync( rlPage, false, false );
        }

        /// <summary>
        /// Called from outside to tell the view that the selected plan's connection state has
        /// changed.
        /// </summary>
        public void ConnectionDisabledChanged()
        {
            OnPropertyChanged( nameof( ConnectionDisabled ) );
        }

        /// <summary>
        /// Disposes every item view model and detaches the state handlers from every control point
        /// of every grille.
        /// </summary>
        public void Dispose()
        {
            foreach ( var poi in PositionnableItems )
            {
                poi.Dispose();
            }

            foreach ( var grille in GrillesChantier )
            {
                foreach ( var piece in grille.PiecesChantier )
                {
                    // Both the piece's and the sub-piece's state handlers are removed from each
                    // control point.
                    foreach ( var ss in piece.SousPiecesChantier )
                    {
                        foreach ( var ptc in ss.PointsControle )
                        {
                            ptc.StateChanged -= piece.PointControleStateHasChanged;
                            ptc.StateChanged -= ss.CollectionHasChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes back with a parameter that carries the bien id.
        /// </summary>
        public override async Task< bool > NavigateBackAsync()
        {
            return await NavigateBackWithDataAsync( new GdcNavigationParameter( _bien.Id ) );
        }

        /// <summary>
        /// Unloads every control point, then each grille, before the base handling runs.
        /// </summary>
        public override Task IsPoppingAsync()
        {
            foreach ( var grille in GrillesChantier )
            {
                foreach ( var point in grille.GetAllPointControle() )
                {
                    point.Unload();
                }

                grille.Unload();
            }

            return base.IsPoppingAsync();
        }
    }
}
