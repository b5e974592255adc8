/*
 * Turns touches on the plan popup into edits of a surface polygon and into panning and pinch zoom
 * of the plan. Each touch location is converted from view units to canvas pixels. For edits it is
 * then converted to plan coordinates by undoing the translation and scale of TransformationMatrix.
 * The first finger's press picks what a later drag acts on: a vertex near the finger, the inside
 * of the surface, or else the view itself. A second finger cancels that choice and turns Moved
 * events into zooming. A long press starts a new rectangle, a short tap on the plan adds a vertex,
 * and a release undoes a vertex drag that left the surface invalid.
 */
using BatMobile.SDK.Effects.TouchTracking;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public class PlanSurfacePopup : PlanMesurePopupBase
    {
        private bool _isDraggingSurface;
        private bool _isDraggingPoint;
        /// <summary>
        /// Set by a long press, so the release that ends it does not also add a tap point.
        /// </summary>
        private bool _longPressed;
        /// <summary>
        /// Current plan-coordinate position of the dragged vertex. It is updated after each
        /// accepted move, so the next TryMovePoint call is given where the vertex now is.
        /// </summary>
        private SKPoint? _touchedPoint;
        /// <summary>
        /// Where the dragged vertex started, used on release to move it back if the surface ended
        /// up invalid.
        /// </summary>
        private SKPoint? _initialDraggedPoint;

        public PlanSurfacePopup(PlanSurfaceViewModel vm)
            : base(vm)
        {
        }

        protected override void OnUnitChanged(object sender, EventArgs e)
        {
            // The surface is recomputed for the new unit before the base handling runs.
            if (_viewModel is PlanSurfaceViewModel vm)
                vm.UpdateSurface();
            base.OnUnitChanged(sender, e);
        }

        public override void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            var point = args.Location;
            // Touch locations come in view units while the canvas draws in pixels. For example, a
            // 1000 wide view with a 2000 px canvas maps X 250 to 500.
            var skPoint = new SKPoint((float)(_canvasBackView.CanvasSize.Width * point.X / _canvasBackView.Width),
                        (float)(_canvasBackView.CanvasSize.Height * point.Y / _canvasBackView.Height));

            if (_viewModel is PlanSurfaceViewModel surfaceVm)
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        _touchDictionary.Add(args.Id, skPoint);
                        // Only the first finger picks a drag target. GetTouchedPoint is given 40
                        // as its tolerance, and the inside-surface test is made only when no
                        // vertex is close.
                        if (_touchDictionary.Count == 1)
                        {
                            _firstTouch = skPoint;
                            var touchedPoint = surfaceVm.GetTouchedPoint(skPoint, 40);
                            if (touchedPoint.HasValue)
                            {
                                var touch = touchedPoint.Value;
                                _touchedPoint = touch;
                                _initialDraggedPoint = touch;
                            }
                            else if (surfaceVm.IsPointInsideSurface(skPoint))
                                _isDraggingSurface = true;
                        }
                        else
                        {
                            // A second finger drops any vertex or surface drag, so the gesture
                            // becomes a pinch.
                            _touchedPoint = null;
                            _initialDraggedPoint = null;
                            _isDraggingSurface = false;
                        }
                        break;

                    case TouchActionType.LongPressed:
                        // A long press that starts on an existing vertex is left to the vertex
                        // drag.
                        if (_touchedPoint.HasValue)
                            break;

                        if (!surfaceVm.TransformationMatrix.MapRect(_viewModel.PlanRect).Contains(skPoint))
                            break; // Don't create new surface outside the plan

                        try
                        {
                            HapticFeedback.Perform(HapticFeedbackType.LongPress);
                        }
                        catch
                        {
                        }

                        _longPressed = true;
                        // After Reset, four copies of the same plan-coordinate point are added,
                        // and point 2 becomes the dragged vertex. The Moves that follow then pull
                        // that corner away from the press location to size the rectangle.
                        surfaceVm.Reset();
                        //If created on pressed, one of the created point could be too close to an existing one to be movable
                        for (var i = 0; i < 4; i++)
                        {
                            var newPoint = new SKPoint((skPoint.X - _viewModel.TransformationMatrix.TransX) / _viewModel.TransformationMatrix.ScaleX,
                                        (skPoint.Y - _viewModel.TransformationMatrix.TransY) / _viewModel.TransformationMatrix.ScaleY);
                            surfaceVm._surfacePoints.Add(newPoint);
                        }

                        surfaceVm.IsPathCompleted = true;
                        surfaceVm.IsRectangleShaped = true;
                        surfaceVm.UpdateSurface();
                        _touchedPoint = surfaceVm._surfacePoints[2];
                        _initialDraggedPoint = _touchedPoint;
                        _moveThreshold = 0;
                        _canvasDrawingView.InvalidateSurface();
                        break;

                    case TouchActionType.Moved:
                        // Moves from a finger that was not recorded at Pressed are ignored.
                        if (!_touchDictionary.ContainsKey(args.Id))
                            break;
                        if (_touchDictionary.Count == 1 && ThresholdPassed(skPoint))
                        {
                            _moveThreshold = 0;
                            var touchedPoint = _touchedPoint;
                            if (touchedPoint.HasValue)
                            {
                                var originPoint = touchedPoint.Value;
                                _isDraggingPoint = true;
                                // Converts canvas to plan coordinates: TransX 100 and ScaleX 2
                                // turn canvas X 300 into plan X 100. If the view-model refuses the
                                // move, _touchedPoint keeps its old value.
                                var destPoint = new SKPoint((skPoint.X - _viewModel.TransformationMatrix.TransX) / _viewModel.TransformationMatrix.ScaleX,
                                    (skPoint.Y - _viewModel.TransformationMatrix.TransY) / _viewModel.TransformationMatrix.ScaleY);
                                if(surfaceVm.TryMovePoint(originPoint, destPoint))
                                {
                                    _touchedPoint = destPoint;
                                    _canvasDrawingView.InvalidateSurface();
                                }
                            }
                            else if (_isDraggingSurface)
                            {
                                var previousPoint = _touchDictionary[args.Id];
                                // The finger's canvas delta since its last recorded position is
                                // divided by the scale, so the surface moves in plan units and
                                // stays under the finger.
                                var deltaX = (skPoint.X - previousPoint.X) / _viewModel.TransformationMatrix.ScaleX;
                                var deltaY = (skPoint.Y - previousPoint.Y) / _viewModel.TransformationMatrix.ScaleY;
                                if (surfaceVm.TryMoveSurface(deltaX, deltaY))
                                {
                                    _canvasDrawingView.InvalidateSurface();
                                }
                            }
                            else
                            {
                                var previousPoint = _touchDictionary[args.Id];
                                _moved = true;
                                _moveThreshold = 0;
                                // Panning shifts the matrix by the raw canvas delta. Both views
                                // repaint because the plan and the drawing share the matrix.
                                _viewModel.TransformationMatrix.TransX += skPoint.X - previousPoint.X;
                                _viewModel.TransformationMatrix.TransY += skPoint.Y - previousPoint.Y;
                                _canvasBackView.InvalidateSurface();
                                _canvasDrawingView.InvalidateSurface();
                            }
                        }
                        else if (_touchDictionary.Count >= 2)
                        {
                            _moved = true;
                            var ids = new long[_touchDictionary.Count];
                            _touchDictionary.Keys.CopyTo(ids, 0);
                            // The other finger is the anchor. The scale factor is the anchor's
                            // distance to the moving finger now, divided by that distance before:
                            // with the anchor at (0,0) and the finger moving from (100,0) to
                            // (120,0), the factor is 1.2.
                            var idIndex = ids[0] == args.Id ? 1 : 0;
                            var oldTouchPoint1 = _touchDictionary[ids[idIndex]];
                            var oldTouchPoint2 = _touchDictionary[args.Id];

                            var newTouchPoint1 = skPoint;

                            var oldVector = oldTouchPoint2 - oldTouchPoint1;
                            var newVector = newTouchPoint1 - oldTouchPoint1;
                            var scaleToAdd = newVector.Length / oldVector.Length;
                            // A zero old distance gives NaN or infinity and is skipped. The total
                            // zoom is kept strictly between 0.5 and 5, and ScaleX stands for both
                            // axes because only uniform scales are added.
                            if (!float.IsNaN(scaleToAdd) && !float.IsInfinity(scaleToAdd) &&
                                _viewModel.TransformationMatrix.ScaleX * scaleToAdd < 5 &&
                                _viewModel.TransformationMatrix.ScaleX * scaleToAdd > 0.5)
                            {
                                // Scaling about the anchor keeps the plan spot under that finger
                                // fixed while everything else zooms around it.
                                var shiftedPointsC = SKMatrix.MakeScale(scaleToAdd, scaleToAdd, oldTouchPoint1.X, oldTouchPoint1.Y);
                                SKMatrix.PostConcat(ref _viewModel.TransformationMatrix, shiftedPointsC);

                                _canvasBackView.InvalidateSurface();
                                _canvasDrawingView.InvalidateSurface();
                            }
                        }
                        // The position is recorded after the deltas above are computed, so each
                        // Move is measured from the previous event.
                        _touchDictionary[args.Id] = skPoint;
                        break;

                    case TouchActionType.Cancelled:
                    case TouchActionType.Released:
                        var scaledPlanRect = _viewModel.TransformationMatrix.MapRect(_viewModel.PlanRect);
                        // A tap adds a vertex only if it ends inside the zoomed plan, with one
                        // finger, after no pan or zoom, and without a drag or long press.
                        // TryAddPoint may still refuse it.
                        if (scaledPlanRect.Contains(skPoint) && !_moved && _touchDictionary.Count == 1
                            && !_isDraggingSurface && !_isDraggingPoint && !_longPressed)
                        {
                            var newPoint = new SKPoint((skPoint.X - _viewModel.TransformationMatrix.TransX) / _viewModel.TransformationMatrix.ScaleX,
                                        (skPoint.Y - _viewModel.TransformationMatrix.TransY) / _viewModel.TransformationMatrix.ScaleY);
                            surfaceVm.TryAddPoint(newPoint);
                            _canvasDrawingView.InvalidateSurface();
                        }
                        // A vertex drag that leaves the surface invalid is undone by moving the
                        // vertex back to where it started.
                        if (_isDraggingPoint && _touchedPoint.HasValue &&  !surfaceVm.IsSurfaceValid())
                        {
                            surfaceVm.TryMovePoint(_touchedPoint.Value, _initialDraggedPoint.Value);
                            _canvasDrawingView.InvalidateSurface();
                        }

                        if (_touchDictionary.ContainsKey(args.Id))
                            _touchDictionary.Remove(args.Id);
                        // _moved and the 50 threshold are reset only once every finger is up, so
                        // lifting one finger of a pinch does not turn the remaining finger's
                        // release into a tap.
                        if (!_touchDictionary.Any())
                        {
                            _moveThreshold = 50;
                            _moved = false;
                        }
                        // The per-gesture drag state is cleared on every release, even when other
                        // fingers are still down.
                        _touchedPoint = null;
                        _isDraggingPoint = false;
                        _initialDraggedPoint = null;
                        _isDraggingSurface = false;
                        _longPressed = false;
                        break;
                }
        }
    }
}
