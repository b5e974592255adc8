/*
 * Runs an interactive measuring mode over a plan. It holds one current shape (a distance polyline,
 * an area surface or a scale-editing segment), passes touch gestures to it, and asks the view to
 * repaint through RedrawRequested. Whenever the unit or the plan scale changes, the new value is
 * pushed into the current shape, so the shape measures with the view model's values. An edition
 * history keeps cloned shape snapshots, and undo hands a snapshot back to the shape through a
 * callback set in the constructor. Scale editing is a nested mode: entering it saves the shape and
 * its history, and leaving it, by validating or by closing, restores both.
 */
namespace BatMobile.Site.Plan.Mesure
{
    #region Usings

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using BatMobile.Site.Plan.Mesure.ScaleEditor;
    using BatMobile.SDK.Utils;
    using BatMobile.Skeleton.ReleaseNotes.IllustratedHelpPopup;
    using SolbeRia.XForms.PdfViewer;
    using SolbeRia.XForms.SDK.Utils;
    using SkiaSharp;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
    using BatMobile.Wording;
    using BatMobile.Services;

    #endregion

    public class MeasureViewModel : ObservableObject
    {
        public PlanViewModel PlanVM { get; private set; }

        public MeasureElementViewModelBase MeasureShape { get; private set; }

        /// <summary>
        /// Picks help text by state. Scale editing wins over the shape type. An unknown shape type,
        /// or no shape at all, gives an empty string.
        /// </summary>
        public string MeasureInfo
        {
            get
            {
                if (MeasureShape != null) {
                    if (IsInEditScaleMode) {
                        return Business.editScaleHelp;
                    } else if (MeasureShape is MeasureSurfaceElementViewModel)
                        return Business.measureAreaInfo;
                    else if (MeasureShape is MeasureMeterElementViewModel)
                        return Business.measureDistanceInfo;
                    else
                        return string.Empty;
                } else {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Raised by Redraw with null event args; nearly every change of state or geometry ends
        /// with a call to Redraw.
        /// </summary>
        public event EventHandler RedrawRequested;

        // Commands
        public MutexAsyncCommand CloseCommand { get; set; }

        public Command UndoActionCommand { get; set; }

        public Command ClearCommand { get; set; }

        public Command SwitchUnitSelectorCommand { get; set; }

        public MutexAsyncCommand ShowHelpPopupCommand { get; set; }

        public Command<MeasureUnitViewModel> SelectCurrentUnit { get; protected set; }

        public Command EditScaleCommand { get; set; }

        public MutexAsyncCommand ValidateScaleCommand { get; set; }

        public ObservableCollection<MeasureUnitViewModel> MeasureUnits { get; set; }

        private MeasureUnitViewModel _currentUnit;
        /// <summary>
        /// The setter does nothing when the same instance is assigned. Otherwise it moves
        /// IsSelected from the old unit to the new one, pushes the unit into the shape and redraws.
        /// The comparison is by reference, so a new view model for the same unit still counts as a
        /// change.
        /// </summary>
        public MeasureUnitViewModel CurrentUnit
        {
            get
            {
                return _currentUnit;
            }
            set
            {
                if (value != _currentUnit) {
                    if (_currentUnit != null)
                        _currentUnit.IsSelected = false;
                    _currentUnit = value;
                    this.OnPropertyChanged();
                    if (_currentUnit != null)
                        _currentUnit.IsSelected = true;
                    if (MeasureShape != null)
                        MeasureShape.CurrentUnit = _currentUnit;
                    Redraw();

                }
            }
        }

        private double _planScale;
        /// <summary>
        /// Unlike CurrentUnit, this setter has no equality check, so assigning the same value still
        /// notifies, updates the shape and redraws.
        /// </summary>
        public double PlanScale
        {
            get
            {
                return _planScale;
            }
            set
            {
                _planScale = value;
                this.OnPropertyChanged();
                if (MeasureShape != null) {
                    MeasureShape.PlanScale = _planScale;
                }
                Redraw();
            }
        }
        /// <summary>
        /// Set only by SetMatrix. It is used both to convert view positions in
        /// TransformViewPosition and to build each new shape in CreateElementFromTypeAsync.
        /// </summary>
        PlanTransformationMatrix _matrix;
        /// <summary>
        /// Read once in the constructor from the plan's reserves plan; it is the identity matrix
        /// when there is none.
        /// </summary>
        SKMatrix _alignementMatrix;

        /// <summary>
        /// Shape reference and copied history states saved by EditScale, then put back by
        /// ResetStateAfterScaleEdition.
        /// </summary>
        private MeasureElementViewModelBase _beforeEditScaleShape;
        private System.Collections.Generic.IEnumerable<MeasureElementViewModelBase> _beforeEditScaleStates;
        private MeasureEditionHistory _editionHistory;
        /// <summary>
        /// Clone taken by HandleTouch when a point is hit, and stacked as an undo state by
        /// HandleTouchReleased after a drag.
        /// </summary>
        private MeasureElementViewModelBase _initialShape;

        private bool _showUnitSelector;
        public bool ShowUnitSelector
        {
            get
            {
                return _showUnitSelector;
            }
            set
            {
                _showUnitSelector = value;
                this.OnPropertyChanged();
            }
        }

        private bool _isInEditScaleMode;
        /// <summary>
        /// CanEditScale and MeasureInfo are derived from this flag, so they are notified here and
        /// EditScaleCommand is re-evaluated. The command must already exist, which the constructor
        /// ensures.
        /// </summary>
        public bool IsInEditScaleMode
        {
            get
            {
                return _isInEditScaleMode;
            }
            set
            {
                _isInEditScaleMode = value;
                this.OnPropertyChanged();
                OnPropertyChanged(nameof(CanEditScale));
                OnPropertyChanged(nameof(MeasureInfo));
                EditScaleCommand.ChangeCanExecute();
            }
        }

        public bool HasNoServerScale => !PlanVM.Plan.HasServerScale;

        /// <summary>
        /// Scale editing is offered only when the plan has no scale from the server and the mode is
        /// not already active.
        /// </summary>
        public bool CanEditScale => !IsInEditScaleMode && HasNoServerScale;

        public bool IsLoaded { get; set; }

        /// <summary>
        /// Falls back to an empty Size when PlanVM or its exporter is null.
        /// </summary>
        public Size PlanSize => PlanVM?.PDFInfosExporter?.GetPdfDocumentSize() ?? new Size();

        /// <summary>
        /// False both when the history is null and when it is empty.
        /// </summary>
        public bool CanUndoAction => _editionHistory?.IsEmpty == false;

        public EditPlanScaleViewModel EditPlanScaleViewModel { get; protected set; }

        /// <summary>
        /// The commands are created first because the IsInEditScaleMode setter and the unit setup
        /// rely on them. SetAvailableUnits runs while CurrentUnit and MeasureShape are still null,
        /// so Meter, the first polyline unit, is selected and no shape is updated. The undo
        /// callback applies the snapshot to whichever shape is current at the time of undo.
        /// </summary>
        public MeasureViewModel(PlanViewModel planVM)
        {
            CloseCommand = new MutexAsyncCommand(Close);
            UndoActionCommand = new Command(UndoAction, () => CanUndoAction);
            ClearCommand = new Command(Clear, () => MeasureShape?.Points.Any() == true);
            SelectCurrentUnit = new Command<MeasureUnitViewModel>(SetCurrentUnit);
            SwitchUnitSelectorCommand = new Command(() => SwitchUnitSelector());
            ShowHelpPopupCommand = new MutexAsyncCommand(ShowHelpPopup);
            EditScaleCommand = new Command(EditScale, () => CanEditScale);
            ValidateScaleCommand = new MutexAsyncCommand(ValidateScaleAsync);

            PlanVM = planVM;

            _alignementMatrix = PlanVM.Plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
            MeasureUnits = new ObservableCollection<MeasureUnitViewModel>();
            SetAvailableUnits(MeasureType.Polyline);
            _editionHistory = new MeasureEditionHistory(item =>
            {
                MeasureShape.SetState(item);
                Redraw();
            });

            EditPlanScaleViewModel = new EditPlanScaleViewModel(this);
        }

        /// <summary>
        /// After saving, the scale is read back from the plan, so the stored value becomes
        /// PlanScale and, through ResetStateAfterScaleEdition, is pushed into the restored shape.
        /// </summary>
        private async Task ValidateScaleAsync()
        {
            await EditPlanScaleViewModel.Save();
            PlanScale = PlanVM.Plan.ActualPlanScale;
            ResetStateAfterScaleEdition();
        }

        /// <summary>
        /// The shape and a copy of its history are saved before the mode flag is set, so the
        /// measurement can be restored after scale editing ends.
        /// </summary>
        private void EditScale()
        {
            _beforeEditScaleShape = MeasureShape;
            _beforeEditScaleStates = _editionHistory.CopyStates();

            IsInEditScaleMode = true;
            ShowUnitSelector = false;
            EditPlanScaleViewModel.InitEditScaleMode();
        }

        /// <summary>
        /// The content is chosen like MeasureInfo, except that any shape that is not a surface,
        /// including no shape, gets the distance help. The scale-editing case keeps the default
        /// title and video. Every variant ends with the same closing item and its icon.
        /// </summary>
        private async Task ShowHelpPopup()
        {
            var infos = new System.Collections.Generic.List<ReleaseNoteInfo>();
            var videoPath = "https://assets.example/videos/plan_scale_edit_demo.mp4";
            var title = Business.scaleEdition;

            if (IsInEditScaleMode) {
                infos.Add(new ReleaseNoteInfo() { Text = Business.editScaleHelp1 });
                infos.Add(new ReleaseNoteInfo() { Text = Business.editScaleHelp2 });
            } else if (MeasureShape is MeasureSurfaceElementViewModel) {
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureAreaHelp1 });
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureAreaHelp2 });
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureAreaHelp3 });
                videoPath = "https://assets.example/videos/plan_surface_demo_v3.mp4";
                title = Business.measureArea;
            } else {
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureDistanceHelp1 });
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureDistanceHelp2 });
                infos.Add(new ReleaseNoteInfo() { Text = Business.measureDistanceHelp3 });
                videoPath = "https://assets.example/videos/plan_distance_demo_v3.mp4";
                title = Business.measureDistance;
            }

            infos.Add(new ReleaseNoteInfo() { Text = Business.measureHelp1, AwesomeIcon = "\uf013" });

            var releaseVM = new SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseViewModel(new ReleaseNote
            {
                Titre = title,
                Infos = infos,
                VideoPath = videoPath,
                ImagePath = string.Empty,
                AnimationFile = string.Empty
            }, false);

            await DisplayPopupService.Instance.PushPopupAsync(new IllustratedHelpPopup(new IllustratedHelpViewModel(releaseVM)));
        }

        /// <summary>
        /// For polylines the list is Meter, Centimeter, Foot, Inch outside scale mode (Centimeter
        /// is inserted at index 1), but only Meter and Foot in scale mode. Any other type gets the
        /// square units. The previous unit is then looked up in four steps: exact match, its scale
        /// unit, its squared unit, then the squared scale unit, falling back to the first entry.
        /// For example, Centimeter when entering scale mode has no exact match, and Meter is chosen
        /// if no later lookup matches. The entries are always new instances, so the CurrentUnit
        /// setter always fires and redraws.
        /// </summary>
        private void SetAvailableUnits(MeasureType measureType)
        {
            var _previousCurrentUnit = CurrentUnit;

            MeasureUnits.Clear();
            if (measureType == MeasureType.Polyline) {
                MeasureUnits.Add(new MeasureUnitViewModel(MeasureUnit.Meter));
                MeasureUnits.Add(new MeasureUnitViewModel(MeasureUnit.Foot));

                if (!IsInEditScaleMode) {
                    MeasureUnits.Insert(1, new MeasureUnitViewModel(MeasureUnit.Centimeter));
                    MeasureUnits.Add(new MeasureUnitViewModel(MeasureUnit.Inch));
                }
            } else {
                MeasureUnits.Add(new MeasureUnitViewModel(MeasureUnit.SquareMeter));
                MeasureUnits.Add(new MeasureUnitViewModel(MeasureUnit.SquareFoot));
            }

            if (_previousCurrentUnit != null) {
                var unit = MeasureUnits.FirstOrDefault(unit => unit.MeasureUnit == _previousCurrentUnit.MeasureUnit);
                if (unit == null) {
                    unit = MeasureUnits.FirstOrDefault(unit => unit.MeasureUnit == _previousCurrentUnit.MeasureUnit.GetScaleUnit());
                }
                if (unit == null) {
                    unit = MeasureUnits.FirstOrDefault(unit => unit.MeasureUnit == _previousCurrentUnit.MeasureUnit.GetSquaredUnit());
                }
                if (unit == null) {
                    unit = MeasureUnits.FirstOrDefault(unit => unit.MeasureUnit == _previousCurrentUnit.MeasureUnit.GetScaleUnit().GetSquaredUnit());
                }

                if (unit != null) {
                    CurrentUnit = unit;
                } else {
                    CurrentUnit = MeasureUnits.First();
                }
            } else {
                CurrentUnit = MeasureUnits.First();
            }
        }

        private void SwitchUnitSelector()
        {
            ShowUnitSelector = !ShowUnitSelector;
        }

        /// <summary>
        /// The setter has already pushed the unit into the shape. The measure is then recomputed
        /// for the two known shape types, and the selector is toggled, which closes it when the
        /// choice came from it.
        /// </summary>
        private void SetCurrentUnit(MeasureUnitViewModel selectedUnit)
        {
            CurrentUnit = selectedUnit;
            if (MeasureShape is MeasureSurfaceElementViewModel surfaceVm)
                surfaceVm.ComputeMeasure(false);
            else if (MeasureShape is MeasureMeterElementViewModel measureVm)
                measureVm.ComputeMeasure(false);

            SwitchUnitSelector();
            Redraw();
        }

        /// <summary>
        /// Relies on MeasureShape being set; ClearCommand can only execute when the shape has
        /// points. Reopening a surface lets new taps add points again. The history is emptied too,
        /// so a clear cannot be undone.
        /// </summary>
        private void Clear()
        {
            MeasureShape.Points.Clear();
            if (MeasureShape is MeasureSurfaceElementViewModel surfaceVm)
                surfaceVm.IsCompleted = false;

            _editionHistory.Clear();
            ClearCommand.ChangeCanExecute();
            NotifyCanUndoAction();
            Redraw();
        }

        private void NotifyCanUndoAction()
        {
            OnPropertyChanged(nameof(CanUndoAction));
            UndoActionCommand.ChangeCanExecute();
        }

        /// <summary>
        /// The mode flag is cleared before SetAvailableUnits, so a restored polyline gets the full
        /// four-unit list again. The history is cleared to drop the scale-editing states before the
        /// saved copy is stacked back. The restored shape gets the current scale, then its measure
        /// and matrixed points are recomputed.
        /// </summary>
        private void ResetStateAfterScaleEdition()
        {
            IsInEditScaleMode = false;
            _editionHistory.Clear();

            MeasureShape = _beforeEditScaleShape;
            SetAvailableUnits(MeasureShape.GetFormTypeFromElement());
            MeasureShape.PlanScale = PlanScale;
            MeasureShape.ComputeMeasure(false);
            MeasureShape.SetMatrixedPoints();

            _editionHistory.StackStates(_beforeEditScaleStates.Reverse());

            NotifyCanUndoAction();
            ClearCommand.ChangeCanExecute();
            Redraw();
        }

        /// <summary>
        /// In scale mode, closing only leaves scale editing. If the scale is still 0,
        /// OpenEditScaleIfNeeded asks again, and declining calls Close a second time, which then
        /// runs outside scale mode and exits measure mode.
        /// </summary>
        public async Task Close()
        {
            _editionHistory.Clear();
            NotifyCanUndoAction();

            ClearCommand.ChangeCanExecute();
            ShowUnitSelector = false;

            if (IsInEditScaleMode) {
                ResetStateAfterScaleEdition();
                await OpenEditScaleIfNeeded();
            } else {
                PlanVM.IsInMeasureMode = false;
            }
        }

        public void Redraw()
        {
            RedrawRequested?.Invoke(this, null);
        }

        /// <summary>
        /// Runs synchronously despite its name. The units are set first so that the CurrentUnit
        /// handed to the new shape matches the type. In scale mode the type only affects the unit
        /// list, and the shape is always a scale-editing element. A type other than Surface or
        /// Polyline leaves the previous shape in place.
        /// </summary>
        public void CreateElementFromTypeAsync(MeasureType type)
        {
            SetAvailableUnits(type);
            _editionHistory.Clear();
            NotifyCanUndoAction();

            if (IsInEditScaleMode) {
                MeasureShape = new EditScaleElementViewModel(_matrix, _alignementMatrix, CurrentUnit, PlanScale, PlanSize);
            } else {
                switch (type) {
                    case MeasureType.Surface:
                        MeasureShape = new MeasureSurfaceElementViewModel(_matrix, _alignementMatrix, CurrentUnit, PlanScale, PlanSize);
                        break;

                    case MeasureType.Polyline:
                        MeasureShape = new MeasureMeterElementViewModel(_matrix, _alignementMatrix, CurrentUnit, PlanScale, PlanSize);
                        break;
                }
            }

            ClearCommand.ChangeCanExecute();
            OnPropertyChanged(nameof(MeasureInfo));
        }

        /// <summary>
        /// Only an exact zero scale counts as missing.
        /// </summary>
        public async Task OpenEditScaleIfNeeded()
        {
            if (PlanScale == 0) {
                if (await AppViewModel.Instance.MessageAsync(Business.noDrawingScaleTitle, Business.noDrawingScaleContent, Wording.Skeleton.ok, Wording.Skeleton.cancel)) {
                    EditScale();
                } else {
                    await Close();//exitmeasuremode
                }
            }
        }

        /// <summary>
        /// Converts the position with ToVirtualPixel, removes the matrix translation and divides by
        /// the displayed size. For example, if ToVirtualPixel gives 300 with an XTranslation of 100
        /// and a Width of 400, X becomes 0.5.
        /// </summary>
        public Point TransformViewPosition(Point point)
        {
            return new Point((point.X.ToVirtualPixel() - _matrix.XTranslation) / _matrix.Width, (point.Y.ToVirtualPixel() - _matrix.YTranslation) / _matrix.Height);
        }

        /// <summary>
        /// Continues a long press. HandleLongTapped adds the pressed point at index 2 of the
        /// rectangle, diagonal to index 0, and at index 1 of the line, so dragging stretches the
        /// tiny shape from there.
        /// </summary>
        public void MoveLongPressCreationPoint(Point newLocation)
        {
            if (MeasureShape is MeasureSurfaceElementViewModel surfaceVm && surfaceVm.Points.Count == 4) {
                MoveRectCornerPoint(surfaceVm, 2, newLocation);
            } else if (MeasureShape is MeasureMeterElementViewModel measureVm && measureVm.Points.Count == 2) {
                if (measureVm.MoveSinglePoint(1, newLocation))
                    Redraw();
            }
        }

        public void LoadVM()
        {
            IsLoaded = true;
        }

        public void AddHistoryState(MeasureElementViewModelBase state)
        {
            _editionHistory?.StackState(state);
            NotifyCanUndoAction();
        }

        public void UndoAction()
        {
            _editionHistory?.UndoAction();
            NotifyCanUndoAction();
        }

        /// <summary>
        /// An index of -1 means the whole shape moves. A corner of a rectangular surface goes
        /// through MoveRectCornerPoint; every other move goes through the shape, and a redraw
        /// happens only when the shape accepts it.
        /// </summary>
        public bool TryMovePoint(MeasureElementViewModelBase shape, int index, Point newLocation)
        {
            if (index != -1 && shape is MeasureSurfaceElementViewModel surface && surface.Points.IsRect()) {
                return MoveRectCornerPoint(surface, index, newLocation);
            } else {
                var canMove = index == -1 ? shape.MoveShape(newLocation) : shape.MoveSinglePoint(index, newLocation);
                if (canMove)
                    Redraw();
                return canMove;
            }
        }

        /// <summary>
        /// The target is bounded with GetBoundedPoint before the shape moves the corner. A null
        /// shape or a negative index returns false without a redraw.
        /// </summary>
        public bool MoveRectCornerPoint(MeasureSurfaceElementViewModel shape, int index, Point newLocation)
        {
            if (shape != null && index >= 0) {
                if (shape.MoveRectCornerPoint(index, newLocation.GetBoundedPoint())) {
                    Redraw();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The clone is taken before the point is added, so the history holds the state before the
        /// tap. A snapshot with no points is not stacked, so undo never returns to an empty shape;
        /// only Clear does. Taps are ignored in scale mode.
        /// </summary>
        public bool HandleSingleTapped(SKPoint point)
        {
            var initialState = MeasureShape.Clone();
            if (!IsInEditScaleMode && MeasureShape.AddPoint(point.X, point.Y)) {
                ClearCommand.ChangeCanExecute();
                if (initialState.Points.Any())
                    AddHistoryState(initialState);
                return true;
            } else
                return false;
        }

        public void SetCanMovePlan(bool canMove)
        {
            PlanVM.CanMovePlan = canMove;
        }

        /// <summary>
        /// Acts only on an empty shape outside scale mode. It builds a tiny shape whose points are
        /// 0.001 apart (four for a completed surface, two for a line), which
        /// MoveLongPressCreationPoint then stretches. Plan panning is switched off here. Exceptions
        /// from haptic feedback are swallowed so the gesture still completes. No history state is
        /// stacked.
        /// </summary>
        public async Task HandleLongTapped(Point point)
        {
            if (!IsInEditScaleMode && MeasureShape.Points.Count == 0) {
                SetCanMovePlan(false);
                MeasureShape.SetMatrix(_matrix);

                var shift = 0.001d;

                if (MeasureShape is MeasureSurfaceElementViewModel measureSurface) {
                    measureSurface.AddPoint(point.X + shift, point.Y + shift);
                    measureSurface.AddPoint(point.X, point.Y + shift);
                    measureSurface.AddPoint(point.X, point.Y);
                    measureSurface.AddPoint(point.X + shift, point.Y);
                    measureSurface.IsCompleted = true;
                } else if (MeasureShape is MeasureMeterElementViewModel measureMeter) {
                    measureMeter.AddPoint(point.X, point.Y);
                    measureMeter.AddPoint(point.X + shift, point.Y);
                }

                try {
                    HapticFeedback.Perform(HapticFeedbackType.Click);
                } catch {
                }

                ClearCommand.ChangeCanExecute();
                Redraw();
            }
        }

        /// <summary>
        /// In scale mode, a tap that misses every point within 15 opens the scale value editor and
        /// stops there. Tapping the first point of an open surface that has more than two points
        /// closes it, after stacking its state before closing. After a drag, the clone taken by
        /// HandleTouch is stacked.
        /// </summary>
        public async Task HandleTouchReleased(SKPoint point, bool moved)
        {
            MeasureSurfaceElementViewModel surface = null;
            bool mustRedraw = false;
            if (!moved && IsInEditScaleMode && MeasureShape.GetTouchedPoint(point, 15) == -1) {
                await EditPlanScaleViewModel.OpenScaleValueEditorAsync();
                return;
            }

            if (!moved && MeasureShape is MeasureSurfaceElementViewModel surf && !surf.IsCompleted && surf.Points.Count > 2) {
                surface = surf;
                var touchedIndex = surface.GetTouchedPoint(point, 15);
                if (touchedIndex == 0) {
                    AddHistoryState(surface.Clone());
                    surface.IsCompleted = true;
                    mustRedraw = true;
                }
            }

            if (moved) {
                AddHistoryState(_initialShape);
            }

            if (mustRedraw) {
                Redraw();
            }
        }

        /// <summary>
        /// Stored for shapes created later and forwarded to the current shape, if there is one.
        /// </summary>
        public void SetMatrix(PlanTransformationMatrix matrix)
        {
            _matrix = matrix;
            MeasureShape?.SetMatrix(_matrix);
        }

        /// <summary>
        /// The clone is captured only when a point is hit, so HandleTouchReleased can stack the
        /// state from before the drag.
        /// </summary>
        public void HandleTouch(SKPoint point, out int? pointIndex)
        {
            pointIndex = GetTouchedPoint(point);
            if (pointIndex != null)
                _initialShape = MeasureShape.Clone();
        }

        /// <summary>
        /// Uses the same tolerance of 15 as HandleTouchReleased.
        /// </summary>
        public int? GetTouchedPoint(SKPoint point)
        {
            return MeasureShape.GetTouchedPoint(point, 15);
        }
    }
}
