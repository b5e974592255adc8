/*
 * Holds an editable reserve view model that works on a clone of the given reserve model and keeps
 * the untouched one in OriginalModel. The constructor clones the model, builds the photo, state
 * and correction commands, and lists the selectable states. LoadVMAsync then fills the photos,
 * root site, parent plan, edit right and assignment flag in that order. Photo commands change
 * Model, Photos and PhotosHistory together, and every change to photos, State or the subcontractor
 * comment raises FormValuesChanged. Subclasses supply full-screen opening, validation, cancelling
 * and change detection.
 */
using BatMobile.Modules;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.FormTabs;
using BatMobile.Site.Reserve.FormTabs.Subcontractor;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Edition
{
    /// <summary>
    /// Abstract class that implements <see cref="IEditableModel"/> but must be completed by the subcontractor or OPR implementation
    /// </summary>
    public abstract class ReserveEditionViewModelBase : ReserveViewModelBase, ITabViewModel
    {
        #region Propriétés

        protected bool pjr;



        /// <summary>
        /// Backing field for IsAnnotating; while true, IsLoading reports true and CanGoBack returns
        /// false.
        /// </summary>
        protected bool _isAnnotating;

        /// <summary>
        /// Its ModuleContext goes to the base constructor and to the edit-right check in
        /// LoadVMAsync.
        /// </summary>
        protected IReserveAccessService _reserveAccessService;

        /// <summary>
        /// Root of the reserve, read in LoadVMAsync before the edit check that needs it; null until
        /// then.
        /// </summary>
        protected SiteModel _site;

        /// <summary>
        /// Flags behind the StateValues predicates; every radio button except Raised needs
        /// IsEditable plus one of the other four.
        /// </summary>
        protected bool _isEditable, _isCorrectible, _isValidable, _isAbortable, _isPendable;
        /// <summary>
        /// Filled from the model in LoadVMAsync.
        /// </summary>
        protected bool _isReserveAssignedToCurrentUser;
        /// <summary>
        /// Gallery item currently shown; AnnotateEnclosure moves it to the newly created item.
        /// </summary>
        protected PieceJointeViewModel _currentItemGallery;
        protected PieceJointeViewModel _currentSTItemGallery;

        /// <summary>
        /// Nullable so GetCurrentCenteredPointAsync can tell a position never set from an explicit
        /// Point.Zero.
        /// </summary>
        protected Xamarin.Forms.Point? _centeredPosition;
        /// <summary>
        /// The model as passed in; the base class and Model work on a clone, so edits made here do
        /// not reach this instance.
        /// </summary>
        public ReserveModelBase OriginalModel { get; protected set; }
        #endregion
        /// <summary>
        /// Constructor for the abstract class, creates a clone of the <see cref="ReserveModelBase"/>
        /// </summary>
        /// <param name="model">ModelBase upon which this view model is built</param>
        public ReserveEditionViewModelBase(ReserveModelBase model, IReserveAccessService accessService) : base(Clone(model), accessService.ModuleContext)
        {
            // The base constructor has already received the clone, so this keeps the only
            // reference to the source model.
            OriginalModel = model;
            _reserveAccessService = accessService;
            // The ST variants pass ApplicationRoles.Subcontractor as the enclosures tag, while the
            // plain ones pass none and fall back to EnclosuresTag.
            OpenFullScreenCommand = new MutexAsyncCommand<object>(OpenPieceJointeFullScreen);
            DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure);
            AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AddEnclosure(uei));
            AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AnnotateEnclosure(uei));
            AddSTPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AddEnclosure(uei, ApplicationRoles.Subcontractor));
            AnnotateSTPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AnnotateEnclosure(uei, ApplicationRoles.Subcontractor));
            OpenSTFullScreenCommand = new MutexAsyncCommand<object>(OpenSTPieceJointeFullScreen);
            FieldsVMs = new ObservableCollectionExtended<FieldViewModelBase>();
            SetStateCommand = new Xamarin.Forms.Command<int>(SetState);
            // CorrectCommand is enabled only in Raised and CancelCorrectionCommand only in
            // Corrected; RefreshCorrectionContext re-evaluates both after each State change.
            CorrectCommand = new MutexAsyncCommand(CorrectAsync, () => CanCorrect);
            CancelCorrectionCommand = new Command(CancelCorrection, () => CanCancelCorrection);
            // Each predicate ignores its state argument and reads the flags; the setters of the
            // four optional flags call StateValuesUpdateCanExecute so the buttons re-evaluate.
            StateValues = new List<StateRadioButtonViewModel>
            {
                new StateRadioButtonViewModel(ReserveState.Pending,state=>IsEditable && IsPendable),
                new StateRadioButtonViewModel(ReserveState.Raised,state=>IsEditable),
                new StateRadioButtonViewModel(ReserveState.Corrected,state=> IsEditable && IsCorrectible),
                new StateRadioButtonViewModel(ReserveState.Validated,state=> IsEditable && IsValidable),
                new StateRadioButtonViewModel(ReserveState.Aborted,state=> IsEditable && IsAbortable),
            };
        }

        /// <summary>
        /// ReserveModelCloneResolver, visited through Accept, produces the new instance, and Clone
        /// then copies the source's values into it.
        /// </summary>
        private static ReserveModelBase Clone(ReserveModelBase model)
        {
            var newModel = model.Accept(new ReserveModelCloneResolver());
            newModel.Clone(model);
            return newModel;
        }

        #region Events
        /// <summary>
        /// Raised with null event args after a photo is added, deleted or annotated, after State is
        /// set and after the subcontractor comment changes.
        /// </summary>
        public event System.EventHandler FormValuesChanged;
        public event System.EventHandler IsAnnotatingChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Null when the parent project is not a PlanModel, because of the as-cast;
        /// GetPlanCropInfos then returns (null, Point.Zero).
        /// </summary>
        public PlanModel Plan { get; protected set; }

        public ObservableCollectionExtended<FieldViewModelBase> FieldsVMs { get; set; }
        public string FromPlanId { get; set; }
        /// <summary>
        /// False while loading or annotating, since IsLoading includes IsAnnotating.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return IsEditable && !IsLoading;
            }
        }
        public override bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                // Also notifies CanEdit, which derives from this value.
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
                OnPropertyChanged(nameof(CanEdit));
            }
        }
        /// <summary>
        /// Virtual so subclasses can compute correctibility; the base setter re-evaluates the state
        /// buttons.
        /// </summary>
        public virtual bool IsCorrectible
        {
            get
            {
                return this._isCorrectible;
            }
            set
            {
                this._isCorrectible = value;
                OnPropertyChanged(nameof(IsCorrectible));
                StateValuesUpdateCanExecute();
            }
        }
        public virtual bool IsValidable
        {
            get
            {
                return this._isValidable;
            }
            set
            {
                this._isValidable = value;
                OnPropertyChanged(nameof(IsValidable));
                StateValuesUpdateCanExecute();
            }
        }
        public bool IsAbortable
        {
            get
            {
                return this._isAbortable;
            }
            set
            {
                this._isAbortable = value;
                OnPropertyChanged(nameof(IsAbortable));
                StateValuesUpdateCanExecute();
            }
        }
        public bool IsPendable
        {
            get
            {
                return this._isPendable;
            }
            set
            {
                this._isPendable = value;
                OnPropertyChanged(nameof(IsPendable));
                StateValuesUpdateCanExecute();
            }
        }

        public PieceJointeViewModel CurrentItemGallery
        {
            get
            {
                return _currentItemGallery;
            }
            set
            {
                _currentItemGallery = value;
                OnPropertyChanged(nameof(CurrentItemGallery));
            }
        }
        public PieceJointeViewModel CurrentSTItemGallery
        {
            get => _currentSTItemGallery;
            set
            {
                _currentSTItemGallery = value;
                OnPropertyChanged(nameof(CurrentSTItemGallery));
            }
        }
        public Xamarin.Forms.Point CenteredPosition
        {
            // Reads Point.Zero until a position is set; GetCurrentCenteredPointAsync looks at the
            // raw field instead.
            get => _centeredPosition ?? Xamarin.Forms.Point.Zero;
            set => _centeredPosition = value;
        }
        public override bool IsLoading
        {
            // True while annotating even if the base is not loading; the setter writes only the
            // base flag.
            get => base.IsLoading || IsAnnotating;
            set => base.IsLoading = value;
        }
        public bool IsLoaded { get; set; }
        /// <summary>
        /// Notifies IsLoading too, since that getter depends on this flag.
        /// </summary>
        public bool IsAnnotating { get => _isAnnotating; set { _isAnnotating = value; OnPropertyChanged(nameof(IsAnnotating)); OnPropertyChanged(nameof(IsLoading)); IsAnnotatingChanged?.Invoke(this, null); } }
        public override int State
        {
            get => base.State;
            set
            {
                // The base is updated first so the correction commands re-evaluate against the new
                // state. Example: Raised to Corrected disables CorrectCommand and enables
                // CancelCorrectionCommand.
                base.State = value;

                RefreshCorrectionContext();
                OnFormValuesChanged();
            }
        }
        public virtual bool IsReserveAssignedToCurrentUser { get => _isReserveAssignedToCurrentUser; set { _isReserveAssignedToCurrentUser = value; OnPropertyChanged(nameof(IsReserveAssignedToCurrentUser)); } }
        public override string SousTraitantCommentaire
        {
            get => base.SousTraitantCommentaire;
            set
            {
                // A comment edit counts as a form change for FormValuesChanged listeners.
                base.SousTraitantCommentaire = value;
                OnFormValuesChanged();
            }
        }

        /// <summary>
        /// Overridable defaults: correcting starts from Raised, cancelling starts from Corrected.
        /// </summary>
        public virtual bool CanCorrect => State == (int)ReserveState.Raised;
        public virtual bool CanCancelCorrection => State == (int)ReserveState.Corrected;
        public virtual bool CanModifySubcontractorInfos => true;
        public virtual bool CanSignSubcontractorQuitus => false;
        /// <summary>
        /// True only when the model's module is ApplicationModule.OBVOBEX.
        /// </summary>
        public virtual bool OBVOBEXClientInfosEnabled => ReserveExtensions.GetModule(Model).Equals(BatMobile.Modules.ApplicationModule.OBVOBEX);


        public Type CurrentType => GetType();

        /// <summary>
        /// Contains the plan crop info.
        /// </summary>
        public Func<Task<(string planPath, Point position)>> GetPlanCropInfosAction => GetPlanCropInfos;

        /// <summary>
        /// Gets the tag used to filter last valid OPR enclosures and show them to subcontractor in his "Standard enclosures" section
        /// </summary>
        public virtual string EnclosuresTag => null;
        #endregion

        #region Commands
        public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }
        public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AddSTPhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotateSTPhotoCommand { get; set; }
        public MutexAsyncCommand<object> OpenSTFullScreenCommand { get; protected set; }

        public List<StateRadioButtonViewModel> StateValues { get; protected set; }
        public Command<int> SetStateCommand { get; protected set; }

        public MutexAsyncCommand CorrectCommand { get; set; }
        public Command CancelCorrectionCommand { get; set; }
        #endregion



        #region Methods
        protected abstract Task OpenPieceJointeFullScreen(object param);
        protected abstract Task OpenSTPieceJointeFullScreen(object param);
        public abstract Task<bool> ValidateAsync();
        public abstract Task CancelAsync();
        public abstract Task<bool> HasChanged();

        /// <summary>
        /// Log of gallery actions keyed by file name; an annotation adds two entries, Modified for
        /// the old file and Added for its replacement.
        /// </summary>
        protected List<GalleryAction> PhotosHistory = new List<GalleryAction>();
        /// <summary>
        /// Makes each state radio button re-run its predicate after a flag changes.
        /// </summary>
        private void StateValuesUpdateCanExecute()
        {
            foreach (var stateVm in StateValues)
            {
                stateVm.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Set by CorrectAsync and reset by CancelCorrection, so IsUserLastToHaveCorrected is also
        /// true for a correction made in this edit session.
        /// </summary>
        protected bool _hasApplyExplicitCorrectionInEdition = false;
        /// <summary>
        /// Does nothing unless State is Raised. The flag and the new state are set before the
        /// subcontractor editor popup opens, so the popup sees the reserve as Corrected.
        /// </summary>
        private async Task CorrectAsync()
        {
            if (State == (int)ReserveState.Raised)
            {
                _hasApplyExplicitCorrectionInEdition = true;
                SetState((int)ReserveState.Corrected);
                await DisplayPopupService.Instance.ShowPopupAsync(new SubcontractorInfosEditor(this));
            }
        }
        /// <summary>
        /// Asks an OPR model for its own position only when no position was ever set; otherwise
        /// returns CenteredPosition, which is Point.Zero when it was never set and the model is not
        /// OPR.
        /// </summary>
        private async Task<Xamarin.Forms.Point> GetCurrentCenteredPointAsync()
        {
            if (_centeredPosition == null
                && Model is ReserveOprModel reserve)
            {
                return await reserve.GetPositionAsync();
            }

            return CenteredPosition;
        }
        /// <summary>
        /// Reverses CorrectAsync from Corrected back to Raised and clears the model's approvals; in
        /// any other state it does nothing.
        /// </summary>
        protected virtual void CancelCorrection()
        {
            if (State == (int)ReserveState.Corrected)
            {
                _hasApplyExplicitCorrectionInEdition = false;
                SetState((int)ReserveState.Raised);
                Model.Approvals.Clear();
            }
        }
        /// <summary>
        /// True if the model records this user as the last corrector or a correction was applied in
        /// this edit session.
        /// </summary>
        protected bool IsUserLastToHaveCorrected() => Model.IsUserLastToHaveCorrected() || _hasApplyExplicitCorrectionInEdition;
        /// <summary>
        /// Goes through the State setter, so the correction commands re-evaluate and
        /// FormValuesChanged fires.
        /// </summary>
        protected virtual void SetState(int newState)
        {
            State = newState;
        }

        protected void OnFormValuesChanged() => FormValuesChanged?.Invoke(this, null);

        /// <summary>
        /// The null-conditional calls make this a no-op if State is set before the constructor has
        /// assigned the commands.
        /// </summary>
        protected virtual void RefreshCorrectionContext()
        {
            CorrectCommand?.ChangeCanExecute();
            CancelCorrectionCommand?.ChangeCanExecute();
        }
        /// <summary>
        /// Acts only after the user confirms and only on PieceJointeViewModel items; other
        /// IGalleryPhoto types are left alone. Logs the deletion, then removes the file from the
        /// model and the item from Photos.
        /// </summary>
        protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
        {
            var result = await ApplicationServices.Messager.MessageAsync(BatMobile.Wording.Skeleton.imageCancelTitle, BatMobile.Wording.Skeleton.imageCancelMsg, BatMobile.Wording.Skeleton.ok, BatMobile.Wording.Skeleton.cancel);
            if (result && item is PieceJointeViewModel itemPJ)
            {
                PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Deleted));
                Model.RemovePieceJointe(itemPJ.PJ);
                Photos.Remove(item);

                OnFormValuesChanged();
            }
        }
        /// <summary>
        /// The using disposes item once the enclosure is built. Each photo gets a fresh name made
        /// of a GUID plus ".jpg", and the tag falls back to EnclosuresTag when null. Example:
        /// AddSTPhotoCommand passes the subcontractor role, while AddPhotoCommand passes null and
        /// uses EnclosuresTag, which is null in this base.
        /// </summary>
        protected virtual async Task AddEnclosure(UpdateEnclosuresInfos item, string enclosuresTag = null)
        {
            using (item)
            {
                var newFileName = Guid.NewGuid().ToString() + ".jpg";
                var newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName), enclosuresTag ?? EnclosuresTag);
                var newPjVM = new PieceJointeViewModel(Model, newPj);

                PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
                Model.AddPieceJointe(newPj);
                Photos.Add(newPjVM);

                OnFormValuesChanged();
            }
        }
        /// <summary>
        /// Creates a new file from the annotated source instead of changing the old one. It swaps
        /// the new item into the old item's index in Photos, refreshes the non-ST and ST views, and
        /// makes it the current gallery item. Non-PieceJointeViewModel items are ignored.
        /// </summary>
        protected virtual async Task AnnotateEnclosure(UpdateEnclosuresInfos item, string enclosureTag = null)
        {
            IGalleryPhoto old;
            using (item)
            {
                old = item.Pjvm;
                if (item.Pjvm is PieceJointeViewModel itemPJ)
                {
                    var newFileName = Guid.NewGuid().ToString() + ".jpg";
                    var newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName), enclosureTag ?? EnclosuresTag);
                    var newPjVM = new PieceJointeViewModel(Model, newPj);

                    PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Modified));
                    PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
                    Model.ReplacePieceJointe(itemPJ.PJ, newPj);
                    // The matching item is found by comparing attachment references (PJ), not view
                    // model instances.
                    var oldItem = Photos.FirstOrDefault(p => ((p as PieceJointeViewModel).PJ == itemPJ.PJ));

                    var index = Photos.IndexOf(oldItem);
                    Photos[index] = newPjVM;
                    NonSTPhotos.Refresh();
                    STPhotos.Refresh();
                    CurrentItemGallery = newPjVM;

                    OnFormValuesChanged();
                }
            }
        }
        #endregion
        /// <summary>
        /// Notifies CanEdit once loading ends, since CanEdit depends on IsLoading.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            OnPropertyChanged(nameof(CanEdit));
        }

        /// <summary>
        /// Order matters: _site must be loaded before CanEditReserveAsync, which receives it.
        /// CenteredPosition is notified last because GetPlanCropInfos and the binding may read it
        /// once the plan is known.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            await base.LoadVMAsync(initData, ct);
            await InitPhotosAsync();
            _site = await Model.GetRootAsync();
            Plan = await Model.GetParentProjectAsync() as PlanModel;
            IsEditable = await Model.CanEditReserveAsync(_site, Model.GetModule(), _reserveAccessService.ModuleContext);
            IsReserveAssignedToCurrentUser = await Model.IsReserveAssignToCurrentUserAsync();
            OnPropertyChanged(nameof(CenteredPosition));
        }
        /// <summary>
        /// Downloads the plan image in its original format through ResourceBringerService. It
        /// returns the local path and the centered point only when the resource is available;
        /// otherwise, or when there is no plan, it returns (null, Point.Zero).
        /// </summary>
        protected virtual async Task<(string planPath, Xamarin.Forms.Point position)> GetPlanCropInfos()
        {
            if (Plan != null)
            {
                var result = await ResourceBringerService.Instance.BringResourceFileAsync(
                    Plan.GetAttachmentKey(Plan.Photo.FileName),
                    Plan.GetAttachmentWebServiceRelativeURI(Plan.Photo.FileName), SolbeRia.PCL.ResourceBringer.ResourceOutputFormat.ORIGINAL);


                if (result.ResourceAvailable)
                {
                    return (result.ResourcePath, await GetCurrentCenteredPointAsync());
                }
            }
            return (null, Point.Zero);
        }

        /// <summary>
        /// Blocks back navigation while an annotation is in progress.
        /// </summary>
        public override bool CanGoBack()
        {
            return !IsAnnotating;
        }
    }
}
