/*
 * Mirrors the plan's element items as drawable canvas shapes and turns touches on the canvas into
 * selecting, creating, measuring, editing or placing those shapes, asking the view to repaint
 * through RedrawRequested. LoadVMAsync loads the current items and subscribes to the source view,
 * whose Add, Remove and Reset changes are then reflected into Shapes. The view forwards gestures
 * to HandleTouch, HandleSingleTapped, HandleLongTapped, TryMovePoint and HandleTouchReleased,
 * which edit the selected shape and push clone snapshots onto an undo history. The modes share
 * _shapeToCreate, _shapeToPutOnPlan, _matrix and the history, and each validation, cancel or
 * out-of-plan path finishes through ExitEdition, which resets them. SetMatrix supplies the view
 * transform that shapes and TransformViewPosition depend on, and Unload undoes the subscriptions
 * made by LoadVMAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

using SolbeRia.XForms;
using SolbeRia.XForms.PdfViewer;

using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Audit.Elements;

using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Plan;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Model;
using BatMobile.Site.Plan.Mesure;

using System.Collections.ObjectModel;

using SkiaSharp;
using System.Collections.Specialized;

using MoreLinq;

using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Audit.Viewer
{
    public class AuditCanvasViewModel : ObservableObject
	{
        #region Private members
        private bool _isCreating;
        private bool _isMeasuring;
		/// <summary>
		/// Set by CreateElementAsync; it sends ValidateCreationAsync down the save-a-copy path
		/// instead of opening the creation form.
		/// </summary>
		private bool _isCreatingFromCopy;
        /// <summary>
        /// Set only by CreateElementFromLongTapAsync so analytics reports a long-press creation
        /// rather than a toolbar one; ExitEdition clears it.
        /// </summary>
        private bool _isCreatingFromLongTap;
        /// <summary>
        /// Raised by TryMovePoint when a drag changed the shape; ValidateEditionAsync relocalises
        /// the element and tracks a move only when it is set, and ExitEdition clears it.
        /// </summary>
        private bool _hasShapeBeenMoved;
        /// <summary>
        /// Kept true while the long-press action sheet is awaited, so HandleLongTapped does not
        /// open a second sheet on top of it.
        /// </summary>
        private bool _isLongPressMenuOpened;
        private bool _isTooltipShown;

        private MeasureUnitViewModel _currentUnit;
        private double _planScale;
        /// <summary>
        /// View-to-plan transform supplied by SetMatrix; it is handed to every canvas element at
        /// construction and read by TransformViewPosition.
        /// </summary>
        private PlanTransformationMatrix _matrix;
		/// <summary>
		/// Awaited by CreateElementAsync; ValidateCreationAsync and SetPastilleOutOfPlan complete
		/// it with true and CancelEditionAsync with false. TrySetResult ignores completions after
		/// the first.
		/// </summary>
		private TaskCompletionSource<bool> _creationTcs;
        /// <summary>
        /// The same wrapper instance must be used to subscribe in LoadVMAsync and to unsubscribe in
        /// Unload, otherwise the removal would not match.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _sourceViewCollectionChangedHandler;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _shapesCollectionChangedHandler;

        /// <summary>
        /// Assigned in LoadVMAsync; until then PlanSize is an empty Size, and DropPastilleOnPlan
        /// and LaunchMeasureAsync call into it directly.
        /// </summary>
        private PdfInfosExporter _pdfInfosExporter;
        /// <summary>
        /// Undo stack of shape clones; restoring a state writes it into whichever shape is selected
        /// at that moment.
        /// </summary>
        private AuditShapeEditionHistory _editionHistory;
        /// <summary>
        /// Clone of the selected shape taken when a touch lands on a shape during edition;
        /// HandleTouchReleased pushes it when the touch moved, so a whole drag becomes one undo
        /// step.
        /// </summary>
        private AuditCanvasElementViewModelBase _initialShape;
        /// <summary>
        /// Shape being created or measured. It exists before it is in Shapes: the first tap or long
        /// press adds it.
        /// </summary>
        private AuditCanvasElementViewModelBase _shapeToCreate;
		/// <summary>
		/// Simple element brought back from the off-plan list; while it is non-null
		/// IsMovingShapeToPlan is true, and the next tap places it.
		/// </summary>
		private AuditCanvasElementViewModelBase _shapeToPutOnPlan;

        private bool _canProfilEdit;
        /// <summary>
        /// The plan's reserves transformation, or identity when the plan has none; read in the
        /// constructor and again in LoadVMAsync, and passed to shapes built from source items.
        /// </summary>
        private SKMatrix _alignementMatrix;
        #endregion

        public bool IsTooltipShown
        {
            // Reports false whenever the profile cannot edit, even if the field was set to true.
            get { return _isTooltipShown && CanProfilEdit; }
            set
            {
                _isTooltipShown = value;

                // Showing the tooltip closes the plan toolbar so both are not open at once.
                if (value && _planVM != null)
                    _planVM.IsToolbarOpened = false;

                OnPropertyChanged(nameof(IsTooltipShown));
            }
        }

        /// <summary>
        /// Raised by ExitEdition, RefreshForCreation and the edit-entering methods so the view can
        /// switch its edition controls.
        /// </summary>
        public event EventHandler IsInEditionChanged;
        public event EventHandler ShapeOutOfPlanChanged;
        /// <summary>
        /// Drawing happens in the view; every call to Redraw only raises this event.
        /// </summary>
        public event EventHandler RedrawRequested;
        public event EventHandler SelectedShapeChanged;

        #region Observable properties
        private bool _canCopySelectedShape;
        /// <summary>
        /// Set in HandlePastilleTouched from the plan's answer for the touched item.
        /// </summary>
        public bool CanCopySelectedShape
        {
            get => _canCopySelectedShape;
            set
            {
                _canCopySelectedShape = value;
                OnPropertyChanged(nameof(CanCopySelectedShape));
            }
        }

		/// <summary>
		/// Collection view of the plan's item view models; LoadVMAsync loads its View and
		/// SourceViewCollectionChanged keeps Shapes in step with it.
		/// </summary>
		protected CollectionViewSource<AuditElementPlanItemViewModel> _source;

		protected AuditPlanViewModel _planVM;

        /// <summary>
        /// The shape being created is looked at first, then the shape being put on the plan.
        /// Surfaces and meters switch between a measuring and a creation message with IsMeasuring;
        /// simple elements get the creation message.
        /// </summary>
        public string CreationInfo
        {
            get
            {
                if (_shapeToCreate != null)
                {
                    switch (_shapeToCreate)
                    {
                        case AuditCanvasSurfaceElementViewModel _:
                            return IsMeasuring ? Wording.Audit.surfaceMeasuringMessage : Wording.Audit.surfaceCreationMessage;
                        case AuditCanvasMeterElementViewModel _:
                            return IsMeasuring ? Wording.Audit.meterMeasuringMessage : Wording.Audit.meterCreationMessage;
                        case AuditCanvasSimpleElementViewModel _:
                            return Wording.Audit.elementCreationMessage;
                        default:
                            return "";
                    }
                }
                else if (_shapeToPutOnPlan != null)
                {
                    switch (_shapeToPutOnPlan)
                    {
                        case AuditCanvasSurfaceElementViewModel _:
                            return IsMeasuring ? Wording.Audit.surfaceMeasuringMessage : Wording.Audit.surfaceCreationMessage;
                        case AuditCanvasMeterElementViewModel _:
                            return IsMeasuring ? Wording.Audit.meterMeasuringMessage : Wording.Audit.meterCreationMessage;
                        case AuditCanvasSimpleElementViewModel _:
                            return Wording.Audit.elementCreationMessage;
                        default:
                            return "";
                    }
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// True only between the end of LoadVMAsync and Unload.
        /// </summary>
        public bool IsLoaded { get; set; } = false;

        /// <summary>
        /// Editing any shape allows moving it off the plan; during creation only a simple element,
        /// pending or selected, may be sent off the plan.
        /// </summary>
        public bool CanMoveOutOfPlan => (IsCreating && (_shapeToCreate is AuditCanvasSimpleElementViewModel || SelectedShape is AuditCanvasSimpleElementViewModel)) || IsEditing;

        public ObservableCollectionExtended<AuditCanvasElementViewModelBase> Shapes { get; protected set; } = new ObservableCollectionExtended<AuditCanvasElementViewModelBase>();

        /// <summary>
        /// Selection lives on the shapes themselves; if several are flagged, the first one in
        /// Shapes is returned.
        /// </summary>
        public AuditCanvasElementViewModelBase SelectedShape => Shapes?.FirstOrDefault(s => s.IsSelected);

        /// <summary>
        /// Looks in the plan's out-of-plan list; SelectElement and ResetOutOfPlanSelection clear
        /// that selection when the canvas selection changes.
        /// </summary>
        public AuditElementPlanItemViewModel SelectedShapeOffPlan => _planVM?.OutOfPlanElements.View.FirstOrDefault(oofe => oofe.IsSelected);

        public bool IsSelectedShapeOutOfPlan => SelectedShapeOffPlan != null;

        /// <summary>
        /// True in any of the four modes; it gates SetPastilleOutOfPlanCommand and changes how taps
        /// and releases are handled.
        /// </summary>
        public bool IsInEdition => IsCreating || IsEditing || IsMovingShapeToPlan || IsMeasuring;

        public bool IsMovingShapeToPlan => _shapeToPutOnPlan != null;

        /// <summary>
        /// Backs ValidateCommand's can-execute, which is re-queried only through
        /// NotifyCanValidateEdition.
        /// </summary>
        public bool CanValidateEdition => SelectedShape != null && IsInEdition && SelectedShape.CanValidate;

        /// <summary>
        /// False while measuring; CancelEditionTitle then offers the close label instead of cancel.
        /// </summary>
        public bool CanValidate => !IsMeasuring;

        public string CancelEditionTitle => IsMeasuring ? Wording.Skeleton.closeButton : Wording.Skeleton.cancel;

        public bool CreationInfoVisible => IsCreating || IsMeasuring || IsMovingShapeToPlan;

        /// <summary>
        /// The setter also calls RefreshForCreation, which hides the other shapes; ExitEdition
        /// writes the backing field directly so that call does not overwrite the hidden state it
        /// sets from keepMeasuring.
        /// </summary>
        public bool IsCreating
        {
            get => _isCreating;
            set
            {
                _isCreating = value;
                OnPropertyChanged(nameof(IsCreating));
                RefreshForCreation(value);
            }
        }

        /// <summary>
        /// Same as IsCreating, plus the validate ability and cancel title, which depend on
        /// measuring.
        /// </summary>
        public bool IsMeasuring
        {
            get => _isMeasuring;
            set
            {
                _isMeasuring = value;
                OnPropertyChanged(nameof(IsMeasuring));
                OnPropertyChanged(nameof(CanValidate));
                OnPropertyChanged(nameof(CancelEditionTitle));
                RefreshForCreation(value);
            }
        }

        /// <summary>
        /// Editing means the selected shape carries its own IsInEdition flag; with no selection
        /// this is false.
        /// </summary>
        public bool IsEditing => SelectedShape?.IsInEdition ?? false;

        public double TooltipWidth { get; set; }

        public double TooltipHeight { get; set; }

        public bool CanProfilEdit
        {
            get { return _canProfilEdit; }
            set
            {
                _canProfilEdit = value;
                OnPropertyChanged(nameof(CanProfilEdit));
            }
        }
        #endregion

        #region Commands
        public MutexAsyncCommand EditShapeCommand { get; protected set; }
        public Command DeleteShapeCommand { get; protected set; }
        public MutexAsyncCommand ValidateCommand { get; protected set; }
        public MutexAsyncCommand SetPastilleOutOfPlanCommand { get; protected set; }
        public MutexAsyncCommand CancelEditionCommand { get; protected set; }
        public Command UndoActionCommand { get; protected set; }
        #endregion

        public ObservableCollection<MeasureUnitViewModel> MeasureUnits { get; protected set; }

        /// <summary>
        /// Acts only on a change; the unit is pushed to every complex shape so their measure labels
        /// recompute, then a repaint is asked for.
        /// </summary>
        public MeasureUnitViewModel CurrentUnit
        {
            get { return _currentUnit; }
            set
            {
                if (value != _currentUnit)
                {
                    _currentUnit = value;
                    OnPropertyChanged(nameof(CurrentUnit));

                    // In the constructor Shapes is still empty here, so only the field is set and
                    // the redraw event has no listener yet.
                    Shapes.OfType<AuditCanvasComplexElementViewModel>().ForEach(s => s.CurrentUnit = _currentUnit);

                    Redraw();
                }
            }
        }

        /// <summary>
        /// No equality check, so each assignment pushes the scale to all complex shapes and asks
        /// for a repaint.
        /// </summary>
        public double PlanScale
        {
            get { return _planScale; }
            set
            {
                _planScale = value;
                OnPropertyChanged(nameof(PlanScale));

                Shapes.OfType<AuditCanvasComplexElementViewModel>().ForEach(s => s.PlanScale = _planScale);

                Redraw();
            }
        }

        /// <summary>
        /// CreateCanvasElement passes this size to surfaces and meters, so it is only meaningful
        /// after LoadVMAsync.
        /// </summary>
        public Size PlanSize => _pdfInfosExporter?.GetPdfDocumentSize() ?? new Size();

        public bool CanUndoAction => _editionHistory?.IsEmpty == false;

        /// <summary>
        /// Decides whether CancelEditionAsync asks for confirmation. Measuring never counts;
        /// creating counts once the pending shape has a point, editing once the history holds a
        /// state, and placing once the placed shape has a point.
        /// </summary>
        public bool HasChanges
        {
            get => !IsMeasuring && ((IsCreating && _shapeToCreate.Points.Any()) ||
                                    (IsEditing && !_editionHistory.IsEmpty) ||
                                    (IsMovingShapeToPlan && _shapeToPutOnPlan.Points.Any()));
        }

        #region constructors

        /// <summary>
        /// Commands are built first because NotifyCanValidateEdition at the end calls
        /// ValidateCommand.ChangeCanExecute.
        /// </summary>
        public AuditCanvasViewModel(AuditPlanViewModel planVM, CollectionViewSource<AuditElementPlanItemViewModel> source)
		{
            EditShapeCommand = new MutexAsyncCommand(EditSelectedShapeAsync);

            _sourceViewCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(SourceViewCollectionChanged);
            _shapesCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ShapesCollectionChanged);

            ValidateCommand = new MutexAsyncCommand(ValidateAsync, () => CanValidateEdition);
            CancelEditionCommand = new MutexAsyncCommand(async () => await CancelEditionAsync());
            UndoActionCommand = new Command(UndoAction, () => CanUndoAction);
            SetPastilleOutOfPlanCommand = new MutexAsyncCommand(SetPastilleOutOfPlan, () => IsInEdition);
            CreateSimpleElementCommand = new MutexAsyncCommand(async () => await CreateElementFromTypeAsync(AuditFormType.Point));
			CreateMetreCommand = new MutexAsyncCommand(async () => await CreateElementFromTypeAsync(AuditFormType.Polyline));
 			CreateSurfaceCommand = new MutexAsyncCommand(async () => await CreateElementFromTypeAsync(AuditFormType.Surface));
			
			MeasureMeterCommand = new MutexAsyncCommand(async () => await LaunchMeasureAsync(AuditFormType.Polyline));
			MeasureSurfaceCommand = new MutexAsyncCommand(async () => await LaunchMeasureAsync(AuditFormType.Surface));
			
			OpenElementFormCommand = new MutexAsyncCommand(async () => await OpenElementFormAsync());
            CopyElementCommand = new MutexAsyncCommand(CopyElement);
            DeleteShapeCommand = new Command(async () => await DeleteSelectedShapeAsync());

			// The restore callback targets SelectedShape, so undo must run while the edited shape
			// is still selected; CancelEditionAsync and MoveOutOfPlanAsync undo before ExitEdition
			// deselects.
			_editionHistory = new AuditShapeEditionHistory(i =>
			{
                SelectedShape.SetState(i);
                Redraw();
            });

			// Meter comes first, so it becomes the default unit on the next line.
			MeasureUnits = new ObservableCollection<MeasureUnitViewModel>
			{
				new MeasureUnitViewModel(MeasureUnit.Meter),
				new MeasureUnitViewModel(MeasureUnit.Foot)
			};
			// Set before _planVM is assigned; the setter touches only Shapes and Redraw, not the
			// plan.
			CurrentUnit = MeasureUnits.First();

			_planVM = planVM;
			_alignementMatrix = _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
			_source = source;
			NotifyCanValidateEdition();
		}

        #endregion

        #region Private methods

        /// <summary>
        /// Canvas and off-plan selections are kept exclusive: selecting a shape clears the off-plan
        /// selection. Other shapes are not deselected here.
        /// </summary>
        private void SelectElement(AuditCanvasElementViewModelBase elementVM)
        {
            elementVM.IsSelected = true;
            _planVM.ResetOffPlanSelection();
        }

		private async Task CopyElement()
		{
            // The canvas selection takes precedence; the off-plan selection is used only when no
            // shape is selected.
            var auditItemVMSelected = SelectedShape?.ItemVM ?? SelectedShapeOffPlan;
            await _planVM.CopyElement(auditItemVMSelected);
            SegmentAnalyticsService.TrackAuditItemCopy(auditItemVMSelected.Model.GetFormTypeFromElement());

            HideTooltip();
        }

        /// <summary>
        /// Deletes the selected element once confirmed, as its form's delete does, then takes it off
        /// the plan the way the form's return does.
        /// </summary>
        private async Task DeleteSelectedShapeAsync()
        {
            var element = SelectedShape?.Model ?? SelectedShapeOffPlan?.Model;
            // Returns quietly when nothing is selected or the user declines the confirmation.
            if (element == null || !await AppViewModel.Instance.MessageAsync(Wording.Skeleton.removeReserveTitle, string.Format(Wording.Skeleton.removeFormMsg, element.Number), Wording.Skeleton.ok, Wording.Skeleton.cancel)) return;
            SegmentAnalyticsService.TrackAction(TrackingAction.DeleteAuditItem);
            await element.DeleteAsync();
            await element.SaveForRemove();
            HideTooltip();
            // A single Deleted entry carrying the element's plan id is recorded in the app's
            // returned-data history and replayed on the plan.
            var rAct = new DocumentActionParameter<AuditElementBase>(new List<DocumentActionItem<AuditElementBase>> { new DocumentActionItem<AuditElementBase>(element, element.IdPlan, DocumentAction.Deleted) });
            AppViewModel.Instance.ReturnedDataHistory.Add(rAct);
            await _planVM.ReverseInitAsync(rAct);
        }

		private async Task OpenElementFormAsync(AuditElementBase element = null)
        {
            // Explicit element first, then the canvas selection, then the off-plan selection;
            // nothing opens when all are null.
            var elementToOpen = element ?? SelectedShape?.Model ?? SelectedShapeOffPlan?.Model;
            if (elementToOpen != null)
            {
                await _planVM.OpenElementInFormAsync(elementToOpen, FormAction.Edition);
            }
        }

        /// <summary>
        /// Any change to Shapes, including the reordering done by HandleTouchReleased, triggers one
        /// repaint request.
        /// </summary>
        void ShapesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Each element is loaded in turn and the batch is added only after all have loaded, so no
        /// shape of this batch appears half loaded.
        /// </summary>
        async Task LoadCanvasElements(IEnumerable<AuditElementPlanItemViewModel> items)
        {
            var toAdd = new List<AuditCanvasElementViewModelBase>();
            foreach (var item in items)
            {
                var canvasElement = CreateCanvasElement(item);
                await canvasElement.LoadVMAsync();
                toAdd.Add(canvasElement);
            }
            Shapes.AddRange(toAdd);
        }

        /// <summary>
        /// Surfaces (stored, so completed) and meters get the unit, scale and plan size for their measures; every other
        /// element becomes a simple pastille.
        /// </summary>
        AuditCanvasElementViewModelBase CreateCanvasElement(AuditElementPlanItemViewModel itemVM)
        {
            AuditCanvasElementViewModelBase newCanvasElement;
            if (itemVM is AuditSurfaceElementItemViewModel surfaceItem)
            {
                // Stored surfaces are built as completed; only surfaces drawn during creation
                // start open.
                newCanvasElement = new AuditCanvasSurfaceElementViewModel(surfaceItem, _matrix, _alignementMatrix, CurrentUnit, PlanScale, PlanSize, isCompleted: true);
            }
            else if (itemVM is AuditMeterElementItemViewModel meterItem)
            {
                newCanvasElement = new AuditCanvasMeterElementViewModel(meterItem, _matrix,  _alignementMatrix, CurrentUnit, PlanScale, PlanSize);
            }
            else
            {
                newCanvasElement = new AuditCanvasSimpleElementViewModel(itemVM, _matrix, _alignementMatrix);
            }

            // Complex items get their event handlers here; Remove, Reset and Unload are where they
            // are unloaded again.
            if (itemVM is AuditComplexElementItemViewModel complexItem)
            {
                complexItem.LoadEventHandlers();
            }

            return newCanvasElement;
        }
        /// <summary>
        /// Handles Add, Remove and Reset only; Replace and Move changes leave Shapes as it is.
        /// Being async void, an exception here is not observed by the collection that raised the
        /// change.
        /// </summary>
        private async void SourceViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
                await LoadCanvasElements(e.NewItems.OfType<AuditElementPlanItemViewModel>());

            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                // Items are matched to shapes by model Id; the list is copied before iterating.
                foreach (var oldItem in e.OldItems.OfType<AuditElementItemViewModel>().ToList())
                {
                    if (oldItem is AuditComplexElementItemViewModel complexItem)
                        complexItem.UnloadEventHandlers();
                    AuditCanvasElementViewModelBase toRemove = Shapes.FirstOrDefault(s => s.Model.Id == oldItem.Model.Id);
                    if(toRemove != null)
                    {
                        // The tooltip is hidden before removal because HideTooltip deselects
                        // through SelectedShape, which must still find the shape.
                        if(toRemove.IsSelected)
                            HideTooltip();
                        Shapes.Remove(toRemove);
                    }
                }
            }

            if(e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Handlers of the complex items are unloaded before the shapes holding them are
                // dropped.
                HideTooltip();
                Shapes.Select(s => s.ItemVM).OfType<AuditComplexElementItemViewModel>().ForEach(item => item.UnloadEventHandlers());
                Shapes.Clear();
            }
        }

        /// <summary>
        /// Property change alone does not re-query a command, so ChangeCanExecute is called as
        /// well.
        /// </summary>
        void NotifyCanValidateEdition()
        {
            OnPropertyChanged(nameof(CanValidateEdition));
            ValidateCommand.ChangeCanExecute();
        }

        void NotifyCanUndoAction()
        {
            OnPropertyChanged(nameof(CanUndoAction));
            UndoActionCommand.ChangeCanExecute();
        }

        /// <summary>
        /// The pending shape is cleared first so a cancelled launch does not leave an old one
        /// behind; a null element from the plan ends here. Awaiting CreateElementAsync waits for
        /// the whole creation to be validated or cancelled.
        /// </summary>
        async Task CreateElementFromTypeAsync(AuditFormType type, Point? point = null)
        {
            _shapeToCreate = null;
            var newElement = await _planVM.LaunchCreationAsync(type);
            if (newElement == null) return;
            await CreateElementAsync(newElement, point: point);
        }

        /// <summary>
        /// Common exit for validation, cancel and out-of-plan paths. With keepMeasuring the mode
        /// stays in measuring and the other shapes stay hidden, which CanLaunchMeasureAsync relies
        /// on to start a new measure. _shapeToCreate is not cleared here.
        /// </summary>
        void ExitEdition(bool keepMeasuring = false)
        {
            foreach (var shape in Shapes)
            {
                shape.IsSelected = false;
                shape.IsInEdition = false;
                shape.IsHiddenForAnotherEdition = keepMeasuring;
            }

            // The shape being placed is taken out of Shapes; a pending created shape stays.
            RemoveShapeToPutOnPlan();

            _isCreating = false;
            _isMeasuring = keepMeasuring;
            OnPropertyChanged(nameof(IsCreating));
            OnPropertyChanged(nameof(CreationInfo));
            OnPropertyChanged(nameof(CreationInfoVisible));
            OnPropertyChanged(nameof(IsInEdition));
            OnPropertyChanged(nameof(CanMoveOutOfPlan));
            OnPropertyChanged(nameof(CanValidate));
            SetPastilleOutOfPlanCommand?.ChangeCanExecute();
            NotifyCanValidateEdition();
            // Snapshots only make sense for the edition that just ended, so the history is emptied
            // and the undo command refreshed.
            _editionHistory.Clear();
            NotifyCanUndoAction();
            Redraw();
            IsInEditionChanged?.Invoke(this, null);

            _hasShapeBeenMoved = false;
            _isCreatingFromLongTap = false;
        }

        /// <summary>
        /// A selected canvas shape enters edit mode with every other shape hidden; otherwise the
        /// selected off-plan item is brought back towards the plan.
        /// </summary>
        async Task EditSelectedShapeAsync()
        {
            var selectedShape = SelectedShape;
            var selectedShapeOutOfPlan = SelectedShapeOffPlan;
            if (selectedShape != null || selectedShapeOutOfPlan != null)
            {
                if (selectedShape != null)
                {
                    foreach (var s in Shapes)
                    {
                        s.IsInEdition = s == SelectedShape;
                        s.IsHiddenForAnotherEdition = !s.IsInEdition;
                    }

                    OnPropertyChanged(nameof(IsInEdition));
                    OnPropertyChanged(nameof(CanMoveOutOfPlan));
                    SetPastilleOutOfPlanCommand?.ChangeCanExecute();
                    NotifyCanValidateEdition();
                    // Closing the tooltip goes through the property so the change is notified.
                    IsTooltipShown = false;

                    Redraw();
                    IsInEditionChanged?.Invoke(this, null);
                }
                else
                {
                    await MoveElementToPlanFromOutOfPlanAction(selectedShapeOutOfPlan);
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the user refuses to discard changes. Otherwise it
        /// removes a pending shape, reverts edits and exits edition, and completes the creation
        /// task with false so CreateElementAsync returns false.
        /// </summary>
        public async Task<bool> CancelEditionAsync(bool keepMeasuring = false)
        {
            // Cancel edition
            if (HasChanges)
            {
                var canCancel = await AppViewModel.Instance.MessageAsync(Wording.Skeleton.confirm, Wording.Skeleton.cancelNavFormCancelModif, Wording.Skeleton.yes, Wording.Skeleton.no);
                if (!canCancel)
                {
                    return false;
                }
            }

            // Remove shape from collection
            if ((IsCreating || IsMovingShapeToPlan || IsMeasuring) && SelectedShape != null)
            {
                Shapes.Remove(SelectedShape);
            }
            _shapeToCreate = null;

            // Cancel all edition
            if (SelectedShape != null)
            {
                _editionHistory.UndoAll();
            }
            ExitEdition(keepMeasuring);

            // UI refresh
            NotifyCanUndoAction();

            _isCreatingFromCopy = false;
            _creationTcs?.TrySetResult(false);
            return true;
        }

		/// <summary>
		/// Builds an item and canvas shape matching the element's type, selected but not yet in
		/// Shapes, then waits for the user to finish. Returns true on validation or out-of-plan
		/// placement, false on cancel or a null element.
		/// </summary>
		public async Task<bool> CreateElementAsync(AuditElementBase elementToCreate, bool isCreatingFromCopy = false, Point? point = null)
		{
			// Create shape
			if (elementToCreate != null)
			{
				// Reset on every call, so a normal creation after a copy does not take the copy
				// path.
				_isCreatingFromCopy = isCreatingFromCopy;
                if (elementToCreate is SurfaceAuditElement surfaceElement)
                {
                    var itemVM = new AuditSurfaceElementItemViewModel(surfaceElement);
                    await itemVM.LoadVMAsync();
                    _shapeToCreate = new AuditCanvasSurfaceElementViewModel(itemVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), CurrentUnit, PlanScale, PlanSize, true, false)
                    {
						IsSelected = true
                    };
                }
                else if (elementToCreate is MeterAuditElement meterElement)
				{
                    var itemVM = new AuditMeterElementItemViewModel(meterElement);
                    await itemVM.LoadVMAsync();
					_shapeToCreate = new AuditCanvasMeterElementViewModel(itemVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), CurrentUnit, PlanScale, PlanSize)
					{
                        IsSelected = true
                    };
				}
				else
				{
                    var itemVM = new AuditElementPlanItemViewModel(elementToCreate);
                    await itemVM.LoadVMAsync();
                    _shapeToCreate = new AuditCanvasSimpleElementViewModel(itemVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), false)
					{
                        IsSelected = true
					};
				}

				var complexAuditElementVM = _shapeToCreate.ItemVM as AuditComplexElementItemViewModel;
				if (complexAuditElementVM != null)
				{
					complexAuditElementVM.LoadEventHandlers();
				}

				await _shapeToCreate.LoadVMAsync();

				// Entering creation hides the other shapes through RefreshForCreation before the
				// completion source is created.
				IsCreating = true;
                _creationTcs = new TaskCompletionSource<bool>();
                // A given point is placed as the first tap, which also adds the pending shape to
                // Shapes.
                if (point.HasValue)
                {
                    CreateElementFirstPoint(point.Value);
                }
                // Does not return until one of the completing paths sets the task's result.
                return await _creationTcs.Task;
			}
            return false;
		}

		/// <summary>
		/// The matrix and exporter are set before loading because CreateCanvasElement reads the
		/// alignment matrix and PlanSize. Both handlers are attached before the current items are
		/// loaded.
		/// </summary>
		public async Task LoadVMAsync(PdfInfosExporter pdfInfosExporter, Size pdfViewSize)
		{
            _alignementMatrix = _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
            _pdfInfosExporter = pdfInfosExporter;

			Shapes.CollectionChanged += _shapesCollectionChangedHandler.Handler;
            _source.View.CollectionChanged += _sourceViewCollectionChangedHandler.Handler;
			await LoadCanvasElements(_source.View);
            IsLoaded = true;
        }

        public void RefreshItem(string elementId)
        {
            // Matched by model Id; an unknown id does nothing.
            var shapeToRefresh = Shapes.FirstOrDefault(s => s.ItemVM.Model.Id == elementId);
            if (shapeToRefresh != null)
            {
                shapeToRefresh.Refresh();
                Redraw();
            }
        }

		/// <summary>
		/// Remove is harmless when the pending shape was never added to Shapes.
		/// </summary>
		public void RemoveShapeToCreate()
		{
			if (_shapeToCreate != null)
			{
				Shapes.Remove(_shapeToCreate);
				_shapeToCreate = null;
			}
		}

		public void RemoveShapeToPutOnPlan()
		{
			if (IsMovingShapeToPlan)
			{
				Shapes.Remove(_shapeToPutOnPlan);
				_shapeToPutOnPlan = null;
			}
		}

        /// <summary>
        /// The state is expected to be a clone taken before the change, as HandleSingleTapped and
        /// HandleTouchReleased pass.
        /// </summary>
        public void AddHistoryState(AuditCanvasElementViewModelBase state)
        {
            _editionHistory?.StackState(state);
            NotifyCanUndoAction();
        }

        public void UndoAction()
        {
            // The history's callback writes the restored state into SelectedShape and repaints;
            // validation may change too, hence both notifications.
            _editionHistory?.UndoAction();
            NotifyCanUndoAction();
            NotifyCanValidateEdition();
        }

        /// <summary>
        /// Clears the tooltip, the off-plan selection and the canvas selection; only the first
        /// selected shape is deselected, and a repaint is asked only when one was.
        /// </summary>
        public void HideTooltip()
        {
            IsTooltipShown = false;
            ResetOutOfPlanSelection();
            if (SelectedShape != null)
            {
                SelectedShape.IsSelected = false;
                Redraw();
            }
        }

        async Task HandlePastilleTouched(AuditCanvasElementViewModelBase shape)
        {
            // Editing profiles select the shape and show its tooltip; read-only profiles get a
            // short flash and go straight to the element's form.
            if (CanProfilEdit)
            {
                SelectElement(shape);
                CanCopySelectedShape = await _planVM.CanCopyItem(shape.ItemVM);
                OnSelectedShapeChanged();
            }
            else
            {
                await DisplayPastilleVisualFeedback(shape);
                await OpenElementFormAsync(shape.Model);
            }
        }

        private void ResetOutOfPlanSelection()
        {
            _planVM.ResetOffPlanSelection();
            OnPropertyChanged(nameof(IsSelectedShapeOutOfPlan));
        }

		/// <summary>
		/// Same switch into edit mode as the canvas branch of EditSelectedShapeAsync, without the
		/// off-plan case.
		/// </summary>
		void EditSelectedShape()
		{
            if (SelectedShape != null)
            {
                foreach (var s in Shapes)
                {
                    s.IsInEdition = s == SelectedShape;
                    s.IsHiddenForAnotherEdition = !s.IsInEdition;
                }

                OnPropertyChanged(nameof(IsInEdition));
                OnPropertyChanged(nameof(CanMoveOutOfPlan));
                SetPastilleOutOfPlanCommand?.ChangeCanExecute();
                NotifyCanValidateEdition();
                IsTooltipShown = false;

                Redraw();
                IsInEditionChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Called by the IsCreating and IsMeasuring setters; turning a mode on hides every existing
        /// shape, turning it off shows them again. The creation message is refreshed only when
        /// entering.
        /// </summary>
        void RefreshForCreation(bool isCreating)
        {
            foreach (var shape in Shapes)
            {
                shape.IsInEdition = false;
                shape.IsHiddenForAnotherEdition = isCreating;
            }

            if (isCreating)
            {
                OnPropertyChanged(nameof(CreationInfo));
            }

            OnPropertyChanged(nameof(IsInEdition));
            OnPropertyChanged(nameof(CanMoveOutOfPlan));
            OnPropertyChanged(nameof(CreationInfoVisible));

            SetPastilleOutOfPlanCommand?.ChangeCanExecute();
            Redraw();

            IsInEditionChanged?.Invoke(this, null);
        }

        public void OnSelectedShapeChanged()
        {
            // Raises the event with no null check, then refreshes the off-plan flag.
            SelectedShapeChanged(this, null);
            OnPropertyChanged(nameof(IsSelectedShapeOutOfPlan));
        }

        public void Redraw()
        {
            RedrawRequested?.Invoke(this, null);
        }

        /// <summary>
        /// Converts a view point to plan-relative coordinates: virtual pixels, minus the matrix
        /// translation, divided by the drawn plan size. With a virtual X of 300, XTranslation 100
        /// and Width 800, X becomes (300 - 100) / 800 = 0.25.
        /// </summary>
        public Point TransformViewPosition(Point point)
        {
            return new Point(
                (point.X.ToVirtualPixel() - _matrix.XTranslation) / _matrix.Width,
                (point.Y.ToVirtualPixel() - _matrix.YTranslation) / _matrix.Height);
        }

        /// <summary>
        /// Used while a long press seeds a shape: for the four-point surface it drags index 2, the
        /// corner at the pressed point; for the two-point meter it drags the second end.
        /// </summary>
        public void MoveLongPressCreationPoint(Point newLocation)
        {
            if (_shapeToCreate is AuditCanvasSurfaceElementViewModel surfaceToCreate && surfaceToCreate.Points.Count == 4)
            {
                MoveRectCornerPoint(surfaceToCreate, 2, newLocation);
            }
            else if (_shapeToCreate is AuditCanvasMeterElementViewModel meterToCreate && meterToCreate.Points.Count == 2)
            {
                var refreshed = meterToCreate.MoveSinglePoint(1, newLocation);
                if (refreshed)
                {
                    Redraw();
                }
            }
        }
        #endregion

        /// <summary>
        /// The pastille position is stored before either path, and ExitEdition runs after both;
        /// returns at once without a selected shape.
        /// </summary>
        async Task ValidateAsync()
        {
            if (SelectedShape == null) return;
            await SelectedShape.Model.SetPositionAsync(SelectedShape.PastillePoint, true);
            if (IsCreating)
            {
                await ValidateCreationAsync();
            }
            else
            {
                await ValidateEditionAsync();
            }
            ExitEdition();
        }

        /// <summary>
        /// Copies are saved directly from a new canvas element built on the pending item and the
        /// pending shape is then removed; other creations are tracked, deselected and opened in the
        /// creation form. Either way the creation task completes with true.
        /// </summary>
        async Task ValidateCreationAsync()
        {
            await _planVM.SetElementLocalisation(_shapeToCreate.Model);

            if (_isCreatingFromCopy)
            {
                var newShape = CreateCanvasElement(_shapeToCreate.ItemVM);
                await newShape.LoadVMAsync();
                await newShape.ItemVM.Model.Save();

                RemoveShapeToCreate();

                _isCreatingFromCopy = false;
            }
            else
            {
                SegmentAnalyticsService.TrackAuditItemCreation(_isCreatingFromLongTap ? AuditElementCreationType.LongPress : AuditElementCreationType.Toolbar, _shapeToCreate.Model.GetFormTypeFromElement());

                // Written to the field so RefreshForCreation does not run; ExitEdition performs
                // the full reset afterwards.
                _isCreating = false;
                _shapeToCreate.IsSelected = false;

                await _planVM.OpenElementInFormAsync(_shapeToCreate.Model, FormAction.Creation);
            }
            _creationTcs?.TrySetResult(true);
        }

        async Task ValidateEditionAsync()
        {
            // Relocalisation is needed only when a drag moved the shape; the model is saved in
            // every case.
            if (_hasShapeBeenMoved)
            {
                await _planVM.SetElementLocalisation(SelectedShape.Model);
            }

            await SelectedShape.Model.Save();

            // A shape being placed from the off-plan list raises ShapeOutOfPlanChanged on the main
            // thread so the lists can refresh.
            if (IsMovingShapeToPlan)
            {
                SegmentAnalyticsService.TrackMoveAuditItem(AuditItemMoveType.ToDrawingLongPress);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ShapeOutOfPlanChanged?.Invoke(this, null);
                });
			}
            else if (_hasShapeBeenMoved)
            {
                SegmentAnalyticsService.TrackMoveAuditItem(AuditItemMoveType.Move);
            }
        }

        /// <summary>
        /// The command is enabled only in edition. Creation creates the element off the plan; any
        /// other edition mode moves the selected shape off. The event and a true completion follow
        /// in both cases.
        /// </summary>
        async Task SetPastilleOutOfPlan()
        {
            if (IsCreating)
            {
                await CreateOutOfPlanAsync();
            }
            else if (IsInEdition)
            {
                await MoveOutOfPlanAsync();
            }
            ShapeOutOfPlanChanged?.Invoke(this, null);
            _creationTcs?.TrySetResult(true);
        }

        /// <summary>
        /// The pending shape stays referenced after ExitEdition, so it is still available for
        /// tracking and for the creation form.
        /// </summary>
        async Task CreateOutOfPlanAsync()
        {
            if (_shapeToCreate == null) return;

            _shapeToCreate.IsOutOfPlan = true;
            ExitEdition();
            SegmentAnalyticsService.TrackAuditItemCreation(_isCreatingFromLongTap ? AuditElementCreationType.LongPress : AuditElementCreationType.Toolbar, _shapeToCreate.Model.GetFormTypeFromElement());
            await _planVM.OpenElementInFormAsync(_shapeToCreate.Model, FormAction.Creation);
        }

        /// <summary>
        /// UndoAll reverts this session's geometry changes while the shape is selected; saving
        /// comes before ExitEdition, which deselects and would leave SelectedShape null.
        /// </summary>
        async Task MoveOutOfPlanAsync()
        {
            if (SelectedShape == null) return;

            SelectedShape.IsOutOfPlan = true;
            _editionHistory.UndoAll();
            await SelectedShape.Model.Save();
            ExitEdition();
            SegmentAnalyticsService.TrackMoveAuditItem(AuditItemMoveType.ToOffDrawing);
        }

        /// <summary>
        /// Drops outside the visible PDF bounds do nothing. Complex elements only lose their
        /// off-plan flag and keep their stored points; others get the drop point converted to
        /// document coordinates as their position.
        /// </summary>
        public async Task DropPastilleOnPlan(AuditElementItemViewModel itemVM, Point position)
        {
            if (itemVM == null) return;

            if(_pdfInfosExporter.GetCurrentVisiblePdfBounds().Contains(position))
            {
                switch (itemVM)
                {
                    case AuditComplexElementItemViewModel _:
                        itemVM.IsOutOfPlan = false;
                        break;
                    case var _:
                        var relativePosition = _pdfInfosExporter.TransformToDocumentPosition(position.X, position.Y);
                        await itemVM.Model.SetPositionAsync(relativePosition, true);
                        break;
                }
                await itemVM.Model.Save();
                ShapeOutOfPlanChanged?.Invoke(this, null);
				SegmentAnalyticsService.TrackMoveAuditItem(AuditItemMoveType.ToDrawingDragDrop);
			}
		}

        /// <summary>
        /// Complex elements go back on the plan at once and are saved. Other elements become the
        /// shape to place, hidden from the canvas until a tap puts them down; all other shapes are
        /// hidden meanwhile.
        /// </summary>
        public async Task MoveElementToPlanFromOutOfPlanAction(AuditElementPlanItemViewModel itemVM)
        {
            if (itemVM == null) return;

            switch (itemVM)
            {
                case AuditComplexElementItemViewModel _:
                    itemVM.IsOutOfPlan = false;
                    await itemVM.Model.Save();
                    ShapeOutOfPlanChanged?.Invoke(this, null);
                    SegmentAnalyticsService.TrackMoveAuditItem(AuditItemMoveType.ToDrawingLongPress);
                    break;
                case var _:
                    _shapeToPutOnPlan = new AuditCanvasSimpleElementViewModel(itemVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), false)
                    {
                        IsSelected = true,
                    };
                    await _shapeToPutOnPlan.LoadVMAsync();
                    // Hiding the tooltip here also clears the off-plan selection that was used to
                    // pick this item.
                    HideTooltip();

                    OnPropertyChanged(nameof(CreationInfo));
                    OnPropertyChanged(nameof(CreationInfoVisible));
                    OnPropertyChanged(nameof(IsInEdition));
                    foreach(var shape in Shapes)
                    {
                        shape.IsHiddenForAnotherEdition = true;
                    }
                    Redraw();
                    break;
            }
        }

        /// <summary>
        /// Paints the pastille white for 50 ms, then restores the saved colour, with a repaint
        /// after each change.
        /// </summary>
        public async Task DisplayPastilleVisualFeedback(AuditCanvasElementViewModelBase shape)
        {
            SKColor fromColor = shape.PastillePaint.Color;
            shape.PastillePaint.Color = SKColors.White;
            Redraw();
            await Task.Delay(50);
            shape.PastillePaint.Color = fromColor;
            Redraw();

            return;
        }

        #region Creation and measuring Commands

        public MutexAsyncCommand CreateSimpleElementCommand { get; protected set; }
        public MutexAsyncCommand CreateMetreCommand { get; protected set; }
        public MutexAsyncCommand CreateSurfaceCommand { get; protected set; }

        public MutexAsyncCommand OpenElementFormCommand { get; protected set; }
        public MutexAsyncCommand CopyElementCommand { get; }
        
		public MutexAsyncCommand MeasureMeterCommand { get; set; }
        public MutexAsyncCommand MeasureSurfaceCommand { get; set; }

        async Task PasteFromLongTap(Point pt)
        {
            await _planVM.PasteFromLongTap(pt);
        }

        /// <summary>
        /// The flag is set before creation starts so analytics on validation or out-of-plan
        /// creation sees the long-press origin.
        /// </summary>
        async Task CreateElementFromLongTapAsync(AuditFormType type, Point point)
        {
            _isCreatingFromLongTap = true;

            await CreateElementFromTypeAsync(type, point);
        }

        /// <summary>
        /// The point is clamped through GeometryHelper, then handled as a first tap, which adds the
        /// pending shape to Shapes and its first point.
        /// </summary>
        void CreateElementFirstPoint(Point point)
        {
            var boundedPoint = GeometryHelper.GetBoundedPoint(point);

            HandleSingleTapped(new SKPoint((float)boundedPoint.X, (float)boundedPoint.Y));
        }

        /// <summary>
        /// Reverses LoadVMAsync. Shapes is cleared while its handler is still attached, so one last
        /// repaint is requested before detaching.
        /// </summary>
        public void Unload()
        {
            _source.View.OfType<AuditComplexElementItemViewModel>().ForEach(item => item.UnloadEventHandlers());
            _source.View.CollectionChanged -= _sourceViewCollectionChangedHandler.Handler;
            Shapes.Clear();
            Shapes.CollectionChanged -= _shapesCollectionChangedHandler.Handler;
            IsLoaded = false;
        }

        #endregion

        #region Pastille management

        /// <summary>
        /// Relaunching the measure type already running just closes popups and returns false,
        /// keeping the current measure. Otherwise a running measure or edition is cancelled while
        /// staying in measuring mode; false means the user kept their changes.
        /// </summary>
        async Task<bool> CanLaunchMeasureAsync(AuditFormType type)
        {
            var canLaunchAction = true;
            if (IsMeasuring)
            {
                // it is already a measure edition
                var formTypeValueSelected = _shapeToCreate?.Model?.GetFormTypeFromElement() == type;

                if(formTypeValueSelected)
                {
                    await DisplayPopupService.Instance.CloseAllPopupAsync();
                    return false;
                }

                // With keepMeasuring, IsCreating, IsEditing and IsMovingShapeToPlan are all reset
                // by ExitEdition, so the next check finds nothing more to cancel after a
                // successful cancel.
                canLaunchAction = await CancelEditionAsync(true);
            }

            if (IsCreating || IsEditing || IsMovingShapeToPlan)
            {
                canLaunchAction = await CancelEditionAsync(true);
            }

            return canLaunchAction;
        }

        /// <summary>
        /// Builds a throwaway surface or meter element with no points and the empty template id,
        /// marks its shape as measuring, and enters measuring mode, which hides the other shapes.
        /// Other types do nothing.
        /// </summary>
        async Task LaunchMeasureAsync(AuditFormType type)
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            if (!await CanLaunchMeasureAsync(type)) return;

            HideTooltip();

            switch (type)
            {
                case AuditFormType.Surface:
                    var itemSurfaceVM = new AuditSurfaceElementItemViewModel(new SurfaceAuditElement
                    {
                        Points = new List<Point>(),
                        AuditFormTemplateId = AuditFormTemplateAccessor.EmptyAuditFormTemplateId
                    });
                    await itemSurfaceVM.LoadVMAsync();
                    _shapeToCreate = new AuditCanvasSurfaceElementViewModel(itemSurfaceVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), CurrentUnit, PlanScale, _pdfInfosExporter.GetPdfDocumentSize(), true, false)
                    {
                        IsSelected = true,
                        IsMeasuring = true
                    };
                    break;
                case AuditFormType.Polyline:
                    var itemMeterVM = new AuditMeterElementItemViewModel(new MeterAuditElement
                    {
                        Points = new List<Point>(),
                        AuditFormTemplateId = AuditFormTemplateAccessor.EmptyAuditFormTemplateId
                    });
                    await itemMeterVM.LoadVMAsync();
                    _shapeToCreate = new AuditCanvasMeterElementViewModel(itemMeterVM, _matrix, _planVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity(), CurrentUnit, PlanScale, _pdfInfosExporter.GetPdfDocumentSize(), true)
                    {
                        IsSelected = true,
                        IsMeasuring = true
                    };
                    break;
                default:
                    return;
            }

            if (_shapeToCreate.ItemVM is AuditComplexElementItemViewModel complexAuditElementVM)
            {
                complexAuditElementVM.LoadEventHandlers();
            }

            await _shapeToCreate.LoadVMAsync();

            // Set last so the shape is fully loaded before RefreshForCreation repaints and raises
            // IsInEditionChanged.
            IsMeasuring = true;
        }

        /// <summary>
        /// Called on touch down. The index is null for a miss, -1 for the pastille (whole shape)
        /// and otherwise a vertex index, as TryMovePoint and HandleTouchReleased read it.
        /// </summary>
        public void HandleTouch(SKPoint point, out AuditCanvasElementViewModelBase shape, out int? pointIndex)
        {
            GetTouchedShape(point, out shape, out pointIndex);

            // Touching empty canvas outside edition clears every selection and the tooltip.
            if (shape == null && !IsInEdition)
            {
                foreach (var s in Shapes)
                {
                    s.IsSelected = false;
                }
                IsTooltipShown = false;

                ResetOutOfPlanSelection();
            }

            // The snapshot is of SelectedShape, not of the touched shape, so a drag can be undone
            // to the state before it.
            if (shape != null && IsInEdition)
                _initialShape = SelectedShape.Clone();
        }

        /// <summary>
        /// Outside edition a tap does nothing here. In creation, measuring or placing, the first
        /// tap puts the pending shape into Shapes selected and in edition; then the tap is added as
        /// a point to the selected shape. Returns true only when the point was accepted.
        /// </summary>
        public bool HandleSingleTapped(SKPoint point)
        {
            if (IsInEdition)
            {
                // create a new shape
                if ((IsCreating || IsMeasuring) && SelectedShape == null)
                {
                    if (_shapeToCreate == null) return false;

                    _shapeToCreate.IsSelected = true;
                    _shapeToCreate.IsInEdition = true;
					_shapeToCreate.SetMatrix(_matrix);

                    Shapes.Add(_shapeToCreate);
                }
                else if (IsMovingShapeToPlan && SelectedShape == null)
                {
					_shapeToPutOnPlan.IsSelected = true;
                    _shapeToPutOnPlan.IsInEdition = true;
                    _shapeToPutOnPlan.SetMatrix(_matrix);

                    Shapes.Add(_shapeToPutOnPlan);
                }

                // The clone is stacked only when it already had points, so the first point is not
                // an undo step. First tap: clone with 0 points, not stacked; second tap: clone
                // with 1 point stacked, and undo returns to that single point.
                var lastState = SelectedShape.Clone();
                var hasChanged = SelectedShape.AddPoint(point.X, point.Y);
                if (hasChanged)
                {
                    if (lastState.Points.Any())
                        AddHistoryState(lastState);
                    NotifyCanValidateEdition();
                    return true;
                }
            }
            return false;
        }

		public void SetCanMovePlan(bool canMove)
		{
            _planVM.CanMovePlan = canMove;
		}

		/// <summary>
		/// With a pending shape that has no points, seeds it at the pressed point and blocks plan
		/// panning so the following drag resizes the shape; outside edition it offers the creation
		/// and paste menu to editing profiles.
		/// </summary>
		public async Task HandleLongTapped(Point point)
		{
			if ((IsCreating || IsMeasuring) && _shapeToCreate.Points.Count == 0)
			{
				SetCanMovePlan(false);
				_shapeToCreate.SetMatrix(_matrix);
                // The seeded square is 0.001 wide with the pressed point at index 2, which
                // MoveLongPressCreationPoint drags; the meter gets its two ends 0.001 apart. A
                // simple element gets no point here.
                var shift = 0.001;
                if (_shapeToCreate is AuditCanvasSurfaceElementViewModel surfaceToCreate)
				{
					surfaceToCreate.AddPoint(point.X + shift, point.Y + shift);
					surfaceToCreate.AddPoint(point.X, point.Y + shift);
					surfaceToCreate.AddPoint(point.X, point.Y);
					surfaceToCreate.AddPoint(point.X + shift, point.Y);
					surfaceToCreate.IsCompleted = true;
				}
				else if (_shapeToCreate is AuditCanvasMeterElementViewModel meterToCreate)
				{
					meterToCreate.AddPoint(point.X, point.Y);
					meterToCreate.AddPoint(point.X + shift, point.Y);
				}

				_shapeToCreate.IsSelected = true;
				_shapeToCreate.IsInEdition = true;

                // Any exception from the haptic call is swallowed, so missing haptics do not stop
                // the creation.
                try
                {
                    HapticFeedback.Perform(HapticFeedbackType.LongPress);
                }
                catch { }
                Shapes.Add(_shapeToCreate);
				NotifyCanValidateEdition();
				Redraw();
			}
			else if (!IsInEdition && !_isLongPressMenuOpened)
			{
                // The keys below map the chosen sheet entry back to its command; read-only
                // profiles get no options and no sheet.
                var options = new List<ActionSheetItem>();
                Dictionary<string, Command> commands = new Dictionary<string, Command>();
                string actionCreatePoint = "action_create_point";
                string actionCreatePolyline = "action_create_polyline";
                string actionCreateSurface = "action_create_surface";
                string actionPaste = "action_paste";

                if (_planVM.CanProfilEdit)
                {
                    options.Add(new ActionSheetItem(actionCreatePoint, Wording.Audit.createSimpleElement, AuditFormType.Point.TypeToIcon()));
                    options.Add(new ActionSheetItem(actionCreatePolyline, Wording.Audit.createMeterElement, AuditFormType.Polyline.TypeToIcon()));
                    options.Add(new ActionSheetItem(actionCreateSurface, Wording.Audit.createSurfaceElement, AuditFormType.Surface.TypeToIcon()));
                    options.Add(new ActionSheetItem(actionPaste, Wording.Skeleton.paste, "\uF0EA"));

                    commands.Add(actionCreatePoint, new Command(async () => await CreateElementFromLongTapAsync(AuditFormType.Point, point)));
                    commands.Add(actionCreatePolyline, new Command(async () => await CreateElementFromLongTapAsync(AuditFormType.Polyline, point)));
                    commands.Add(actionCreateSurface, new Command(async () => await CreateElementFromLongTapAsync(AuditFormType.Surface, point)));
                    commands.Add(actionPaste, new Command(async () => await PasteFromLongTap(point)));
                }

                if (options.Any())
                {
                    _isLongPressMenuOpened = true;
                    var result = await DisplayActionSheetService.Instance.DisplayAlertAsync(options);
                    _isLongPressMenuOpened = false;
                    // A dismissed sheet or an unknown key does nothing.
                    if(!String.IsNullOrEmpty(result))
                    {
                        if (commands.TryGetValue(result, out var command))
                        {
                            command.Execute(null);
                        }
                    }                    
                }
            }
		}

        /// <summary>
        /// Stops any continuous plan movement first. Outside edition it resolves which pastille was
        /// tapped; in creation or measuring it can close a surface; after a drag it stacks the
        /// snapshot taken at touch down.
        /// </summary>
        public async Task HandleTouchReleased(SKPoint point, bool moved)
        {
            bool mustRedraw = false;

			_planVM.PlanTranslationHelper.CancelContinuousMovement();

            if (!IsInEdition)
            {
                // Shapes is walked from last to first, and a hit shape is moved to the end, the
                // position checked first next time.
                var shapesInViewOrder = Shapes.Reverse();
                bool anyPastilleTouched = false;
                foreach (var shape in shapesInViewOrder)
                {
                    var touchedIndex = shape.GetTouchedPoint(point);
                    // A null index also differs from -1, so a selected shape checked before the
                    // hit, or hit away from its pastille, is deselected.
                    if (touchedIndex != -1 && shape.IsSelected && !IsInEdition)
                    {
                        mustRedraw = true;
                        shape.IsSelected = false;
                    }
                    if (touchedIndex != null)
                    {
                        Shapes.Move(Shapes.IndexOf(shape), Shapes.Count - 1);
                        if (touchedIndex == -1 && !shape.IsInEdition)
                        {
                            await HandlePastilleTouched(shape);
                            anyPastilleTouched = true;
                            mustRedraw = true;
                        }
                        // HACK: if a shape is found, don't check the others.
                        // Also the HACK automatically respects a rule saying that
                        // in case 2 shapes are overlapping, the most recent shape should take the
                        // priority. The proper way to do this would be to store in the Z order
                        // in the model. Maybe this is an evolution for the future.
                        break;
                    }
                }

                // The tooltip is shown only when this release landed on a pastille.
                IsTooltipShown = anyPastilleTouched;
            }
            else if ((IsCreating || IsMeasuring) && !moved && _shapeToCreate is AuditCanvasSurfaceElementViewModel surface &&
                     !surface.IsCompleted && surface.IsInEdition && surface.Points.Count > 2)
            {
                var touchedIndex = surface.GetTouchedPoint(point);
                if (touchedIndex == 0)
                {
                    AddHistoryState(surface.Clone());
                    surface.IsCompleted = true;
                    mustRedraw = true;
                    NotifyCanValidateEdition();
                }
            }
            if (moved)
            {
                AddHistoryState(_initialShape);
            }
            // Read-only profiles skip this repaint.
            if (mustRedraw && CanProfilEdit)
                Redraw();
        }

        #endregion

        /// <summary>
        /// Shapes built later receive _matrix through their constructors; existing ones are updated
        /// here.
        /// </summary>
        public void SetMatrix(PlanTransformationMatrix matrix)
		{
            _matrix = matrix;
            foreach (var shape in Shapes)
            {
                shape.SetMatrix(_matrix);
            }
        }

        /// <summary>
        /// The view location is first turned into plan coordinates. A vertex of a rectangular
        /// surface goes through MoveRectCornerPoint; otherwise index -1 moves the whole shape and
        /// any other index one vertex. Returns whether the shape changed.
        /// </summary>
        public bool TryMovePoint(AuditCanvasElementViewModelBase shape, int index, SKPoint newLocation)
        {
            bool refreshed;
            var pointAsPoint = new Point(newLocation.X, newLocation.Y);
            var transformed = TransformViewPosition(pointAsPoint);
            if (index != -1 && 
                shape is AuditCanvasSurfaceElementViewModel surface && 
                surface.Points.IsRect())
            {
                refreshed = MoveRectCornerPoint(surface, index, transformed);
                if (refreshed)
                    _hasShapeBeenMoved = true;
            }
            else
            {
                refreshed = index == -1 ? shape.MoveShape(transformed) : shape.MoveSinglePoint(index, transformed);
                if (refreshed)
                {
                    _hasShapeBeenMoved = true;
                    Redraw();
                }
            }

            // On a change the plan's translation helper gets the view position in virtual pixels.
            if (refreshed)
                _planVM.PlanTranslationHelper.ElementMoved(null, new PointEventArgs(new Point(pointAsPoint.X.ToVirtualPixel(), pointAsPoint.Y.ToVirtualPixel())));

			return refreshed;
        }

        /// <summary>
        /// A negative index or null shape is refused; the new location is clamped with
        /// GeometryHelper before the corner moves, and a repaint follows a change.
        /// </summary>
        public bool MoveRectCornerPoint(AuditCanvasSurfaceElementViewModel shape, int index, Point newLocation)
        {
            if (shape != null && index >= 0)
            {
                var boundedPoint = GeometryHelper.GetBoundedPoint(newLocation);
                var refreshed = shape.MoveRectCornerPoint(index, boundedPoint);
                if (refreshed)
                {
                    Redraw();
                    return true;
                }
            }
            return false;
        }

		public void GetTouchedShape(SKPoint point, out AuditCanvasElementViewModelBase shape, out int? index)
		{
			// Iterating from the end of Shapes checks the most recently added or brought-forward
			// shape first.
			var items = Shapes.Reverse();
			shape = null;
			index = null;
			foreach (var s in items)
			{
				var i = s.GetTouchedPoint(point);
				if (i != null)
				{
					shape = s;
					index = i;

                    // HACK: if a shape is found, don't check the others.
                    // Also the HACK automatically respects a rule saying that
                    // in case 2 shapes are overlapping, the most recent shape should take the
                    // priority. The proper way to do this would be to store in the Z order
                    // in the model. Maybe this is an evolution for the future.
					break;
				}
			}

            // A touch that hits nothing also closes an open tooltip.
            if (shape == null && IsTooltipShown)
            {
                HideTooltip();
            }
        }
    }
}
