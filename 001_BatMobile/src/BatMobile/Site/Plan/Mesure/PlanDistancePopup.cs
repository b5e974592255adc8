/*
 * Handles touch input on the distance measuring popup, first turning view coordinates into canvas
 * pixels and then into plan coordinates by undoing the view model's scale and translation. When
 * one finger presses near an endpoint it drags that point, near the segment it drags the whole
 * segment, and elsewhere it pans the plan; a second finger switches to pinch zoom. A long press on
 * the plan restarts the measurement from the pressed spot, and a plain tap places the start point,
 * then the end point. Gesture flags persist between events and are cleared on release or cancel,
 * while the touch dictionary, _moved and _moveThreshold are shared with the base class.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using BatMobile.SDK.Effects.TouchTracking;

namespace BatMobile.Site.Plan.Mesure
{
    public class PlanDistancePopup : PlanMesurePopupBase
    {
        /// <summary>
        /// True while a single touch that began within 25 pixels of the segment moves both
        /// endpoints together.
        /// </summary>
        bool _isDraggingSegment = false;
        /// <summary>
        /// Set by a long press so that the following release is not also handled as a tap that
        /// places a point.
        /// </summary>
        bool _longPressed = false;
        /// <summary>
        /// Plan-space position of the endpoint being dragged; it is passed to TryMovePoint to say
        /// which point to move, and it is updated after each accepted move.
        /// </summary>
        SKPoint? _draggedPoint = null;

        public PlanDistancePopup(PlanDistanceViewModel vm) : base(vm)
        {

        }

        public override void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {

            var location = args.Location;
            // Scales view units to canvas pixels; for example, on a canvas 2000 px wide shown in a
            // view 1000 units wide, location.X 300 maps to 600.
            var touchPoint = new SKPoint(
                (float)(this._canvasBackView.CanvasSize.Width * location.X / _canvasBackView.Width),
                (float)(this._canvasBackView.CanvasSize.Height * location.Y / _canvasBackView.Height));

            if (!(_viewModel is PlanDistanceViewModel vm))
                return;
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    {
                        // A gesture starts when no finger is down, so the moved flag left over
                        // from the previous gesture is cleared.
                        if (_touchDictionary.Count == 0)
                            _moved = false;
                        _touchDictionary.Add(args.Id, touchPoint);
                        if (_touchDictionary.Count == 1)
                        {
                            this._firstTouch = touchPoint;
                            // Hit testing is done in screen pixels by mapping each plan point
                            // through the matrix and using a 50 pixel radius; the start point is
                            // tested first, so it wins when both points are close.
                            if (vm.StartPoint.HasValue && vm.StartPoint.HasValue && SKPoint.Distance(vm.TransformationMatrix.MapPoint(vm.StartPoint.Value), touchPoint) < 50)
                            {
                                _draggedPoint = vm.StartPoint;
                            }
                            else if (vm.EndPoint.HasValue && vm.EndPoint.HasValue && SKPoint.Distance(vm.TransformationMatrix.MapPoint(vm.EndPoint.Value), touchPoint) < 50)
                            {
                                _draggedPoint = vm.EndPoint;
                            }
                            else if (!vm.IsPointOnSegment(touchPoint, 25f))
                            {
                                // The touch is near neither a point nor the segment, so both drag
                                // flags stay unset and later moves pan the plan.
                                break;
                            }
                            else
                            {
                                _isDraggingSegment = true;
                            }
                        }
                        else
                        {
                            // A second finger cancels any drag so that the gesture becomes a
                            // pinch.
                            _draggedPoint = null;
                            _isDraggingSegment = false;
                        }
                    }
                    break;
                case TouchActionType.LongPressed:
                    {
                        // A long press is ignored once a point or segment drag is under way.
                        if (_isDraggingSegment || _draggedPoint.HasValue)
                            break;

                        var mappedPlan = vm.TransformationMatrix.MapRect(vm.PlanRect);
                        if (mappedPlan.Contains(touchPoint))
                        {
                            try
                            {
                                HapticFeedback.Perform(HapticFeedbackType.LongPress);
                            }
                            catch
                            {

                            }

                            _longPressed = true;
                            //Sur un appui long on réinitialise les points et on démarre la prise de points (comme si on sélectionnait le premier point)
                            vm.Reset();
                            // Only the scale and translation terms are inverted; for example,
                            // TransX 100, ScaleX 2 and touch X 300 give plan X 100.
                            vm.StartPoint = new SKPoint((touchPoint.X - vm.TransformationMatrix.TransX) / vm.TransformationMatrix.ScaleX,
                                    (touchPoint.Y - vm.TransformationMatrix.TransY) / vm.TransformationMatrix.ScaleY);

                            // Both points start at the same spot and the end point becomes the
                            // dragged point, so moving the finger stretches the segment out from
                            // the pressed position.
                            vm.EndPoint = new SKPoint((touchPoint.X - vm.TransformationMatrix.TransX) / vm.TransformationMatrix.ScaleX,
                                    (touchPoint.Y - vm.TransformationMatrix.TransY) / vm.TransformationMatrix.ScaleY);
                            _draggedPoint = vm.EndPoint;
                            //Permet de ne plus tester le seuil
                            _moveThreshold = 0;
                            _canvasDrawingView.InvalidateSurface();
                        }
                    }
                    break;
                case TouchActionType.Moved:
                    {
                        // Moves from touch ids that were never recorded as pressed are ignored.
                        if (!_touchDictionary.ContainsKey(args.Id))
                            break;
                        if (_draggedPoint.HasValue)
                        {
                            var updatedPoint = new SKPoint((touchPoint.X - vm.TransformationMatrix.TransX) / vm.TransformationMatrix.ScaleX,
                                    (touchPoint.Y - vm.TransformationMatrix.TransY) / vm.TransformationMatrix.ScaleY);
                            // The view model may refuse the move; _draggedPoint advances only when
                            // the move is accepted, so the next call still identifies the current
                            // point.
                            if (vm.TryMovePoint(_draggedPoint, updatedPoint))
                            {
                                _draggedPoint = updatedPoint;
                                this._canvasDrawingView.InvalidateSurface();
                            }
                        }
                        else if (_isDraggingSegment)
                        {
                            var previous = _touchDictionary[args.Id];
                            // The finger's delta since its last recorded position is converted to
                            // plan units; for example, 20 px at ScaleX 2 shifts both endpoints by
                            // 10.
                            float moveX = (touchPoint.X - previous.X) / vm.TransformationMatrix.ScaleX;
                            float moveY = (touchPoint.Y - previous.Y) / vm.TransformationMatrix.ScaleY;
                            if (vm.TryMoveSegment(new SKPoint(vm.StartPoint.Value.X + moveX, vm.StartPoint.Value.Y + moveY), new SKPoint(vm.EndPoint.Value.X + moveX, vm.EndPoint.Value.Y + moveY)))
                                this._canvasDrawingView.InvalidateSurface();
                        }
                        else if (_touchDictionary.Count == 1 && ThresholdPassed(touchPoint))
                        {
                            var previous = _touchDictionary[args.Id];
                            _moved = true;
                            _moveThreshold = 0;
                            //Translation
                            vm.TransformationMatrix.TransX += (touchPoint.X - previous.X);
                            vm.TransformationMatrix.TransY += (touchPoint.Y - previous.Y);

                            this._canvasBackView.InvalidateSurface();
                            this._canvasDrawingView.InvalidateSurface();
                        }
                        else if (_touchDictionary.Count >= 2)
                        {
                            this._moved = true;
                            // The keys are copied so the other finger can be found: index picks
                            // whichever of the first two keys is not the moving finger, and that
                            // finger is the pivot q1.
                            long[] keys = new long[_touchDictionary.Count];
                            _touchDictionary.Keys.CopyTo(keys, 0);
                            var index = keys[0] == args.Id ? 1 : 0;
                            var q1 = _touchDictionary[keys[index]];
                            var q2 = _touchDictionary[args.Id];
                            var p1 = touchPoint;

                            var newVector = p1 - q1;
                            var oldVector = q2 - q1;

                            // Ratio of the moving finger's distance from the pivot now to its
                            // distance before; for example, 100 px growing to 120 gives 1.2. A
                            // zero old length gives NaN or infinity, which the check rejects, as
                            // it also rejects any zoom that would leave ScaleX outside 0.5 to 5.
                            float scale = newVector.Length / oldVector.Length;
                            if (!Single.IsNaN(scale) && !Single.IsInfinity(scale) && (vm.TransformationMatrix.ScaleX * scale) > 0.5 && (vm.TransformationMatrix.ScaleX * scale) < 5)
                            {
                                // Scaling about the stationary finger keeps the plan under that
                                // finger fixed on screen.
                                var scaleMatrix = SKMatrix.MakeScale(scale, scale, q1.X, q1.Y);
                                SKMatrix.PostConcat(ref vm.TransformationMatrix, scaleMatrix);
                                this._canvasBackView.InvalidateSurface();
                                this._canvasDrawingView.InvalidateSurface();
                            }
                        }

                        // Stored after handling so that the next Moved event computes its delta
                        // from this position.
                        _touchDictionary[args.Id] = touchPoint;
                    }
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    {
                        // A release counts as a tap only with one finger down and no pan, drag or
                        // long press during the gesture.
                        if (!_moved && _touchDictionary.Count == 1 && !_draggedPoint.HasValue && !_isDraggingSegment && !_longPressed)
                        {
                            if (vm.TransformationMatrix.MapRect(vm.PlanRect).Contains(touchPoint))
                            {
                                SKPoint transformedpoint = new SKPoint((touchPoint.X - vm.TransformationMatrix.TransX) / vm.TransformationMatrix.ScaleX,
                                        (touchPoint.Y - vm.TransformationMatrix.TransY) / vm.TransformationMatrix.ScaleY);

                                // A third tap, made when both points are already set, restarts the
                                // measurement with this tap as the new start point.
                                if (vm.StartPoint.HasValue && vm.EndPoint.HasValue)
                                    vm.Reset();
                                if (!vm.StartPoint.HasValue)
                                {
                                    vm.StartPoint = transformedpoint;
                                }
                                else
                                {

                                    vm.EndPoint = transformedpoint;
                                }

                                this._canvasDrawingView.InvalidateSurface();
                            }
                        }
                        if (_touchDictionary.ContainsKey(args.Id))
                            _touchDictionary.Remove(args.Id);
                        // Once the last finger lifts, the threshold goes back to 50 and the moved
                        // flag is cleared for the next gesture.
                        if (!_touchDictionary.Any())
                        {
                            _moveThreshold = 50;
                            _moved = false;
                        }

                        // Drag and long-press flags are reset on every release, including when
                        // only one of two fingers lifts.
                        _draggedPoint = null;
                        _isDraggingSegment = false;
                        _longPressed = false;
                    }
                    break;
            }
        }
    }
}
