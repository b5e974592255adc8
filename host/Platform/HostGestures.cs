// Stand-in for what the Android renderers left out of the build (005, 011, the scanner's and the canvas' packages) deliver
// to the app, and no more: a PDF plan's single and long taps, a pin's (ExtendedButton) tap, long press and drag, a
// drag-and-drop view's (DraggableView) click, long click and drag, the drop on a droppable view, touches on a drawing canvas
// (SKCanvasView), a swipe on a swipable layout (the carousels), what the scanner's camera reads, what a web view's page hands
// over (002's JsBridge); also the pickers (a photo, a file: the path the user types; a date, a time, an item: the dialog
// of a picker that the app focuses) and the end of a ScrollView's scroll, which the platform completes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Buttons;
using BatMobile.SDK.Effects.TouchTracking;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.PdfViewer.Droid;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace BatMobile.Host.Platform
{
    public static partial class HostScreen
    {
        private static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();

        /// <summary>
        /// The picker's question: the path of the file that the user picks (<paramref name="what"/>: a photo, a file),
        /// null when the user cancels (an empty line).
        /// </summary>
        public static Task<string> PickAsync(string what)
        {
            var picked = new TaskCompletionSource<string>();
            Device.BeginInvokeOnMainThread(() => Ask(what, $"pick: {what} (type its path; an empty line cancels)", line =>
            {
                if (line != "" && !File.Exists(line))
                    return false;
                picked.SetResult(line == "" ? null : Path.GetFullPath(line));
                return true;
            }));
            return picked.Task;
        }

        /// <summary>
        /// As the ScrollView renderer does once the view is on screen: each scroll asked is made at once and finished, so
        /// that ScrollToAsync returns; and as the pickers' renderers do, a date, time or item picker that the app focuses
        /// opens its dialog (<see cref="OpenDialog"/>).
        /// </summary>
        private static void HookScrolls(Element element)
        {
            if ((element is DatePicker || element is TimePicker || element is Picker) && !Hooked.TryGetValue(element, out _))
            {
                Hooked.Add(element, null);
                ((VisualElement)element).FocusChangeRequested += (s, e) => OpenDialog((VisualElement)element, e);
            }
            if (element is Page page && !Hooked.TryGetValue(page, out _))
            {
                Hooked.Add(page, null);
                page.DescendantAdded += (s, e) => HookScrolls(e.Element);
            }
            if (element is ScrollView scroll && !Hooked.TryGetValue(scroll, out _))
            {
                Hooked.Add(scroll, null);
                ((IScrollViewController)scroll).ScrollToRequested += (s, e) =>
                {
                    var point = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
                    ((IScrollViewController)scroll).SetScrolledPosition(point.X, point.Y);
                    scroll.SendScrollFinished();
                };
                // A scroll asked before the view came on screen.
                scroll.SendScrollFinished();
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                HookScrolls(child);
        }

        /// <summary>
        /// A picker's dialog, as its renderer opens it when the app focuses the picker: printed (`date: ...`, `time: ...`,
        /// `picker: "title" [item] ...`), the next line typed is its value, set as the dialog's OK sets it (a date, a time,
        /// an item's index); an empty line cancels; either way the picker loses the focus.
        /// </summary>
        private static void OpenDialog(VisualElement picker, VisualElement.FocusRequestArgs request)
        {
            if (!request.Focus)
                return;
            request.Result = true;
            Focus(picker, true);
            string prompt = picker is DatePicker shown ? $"date: {shown.Date.ToString("d", CultureInfo.CurrentCulture)} (type a date; an empty line cancels)"
                : picker is TimePicker clock ? $"time: {clock.Time} (type a time; an empty line cancels)"
                : $"picker: \"{((Picker)picker).Title}\"" + string.Concat(((Picker)picker).Items.Select(i => $" [{i}]"));
            Ask(picker, prompt, line =>
            {
                var controller = (IElementController)picker;
                if (line != "")
                {
                    switch (picker)
                    {
                        case DatePicker date when DateTime.TryParse(line, CultureInfo.CurrentCulture, DateTimeStyles.None, out var value):
                            date.Date = value;
                            break;
                        case TimePicker time when TimeSpan.TryParse(line, CultureInfo.CurrentCulture, out var value):
                            controller.SetValueFromRenderer(TimePicker.TimeProperty, value);
                            break;
                        case Picker list when list.Items.FirstOrDefault(i => Same(line, i)) is string item:
                            controller.SetValueFromRenderer(Picker.SelectedIndexProperty, list.Items.IndexOf(item));
                            break;
                        default:
                            return false;
                    }
                }
                Focus(picker, false);
                return true;
            });
        }

        /// <summary>
        /// What the page shown by the web view of line <paramref name="number"/> hands over to the app (its script's
        /// ExportData(data)), as 002's JsBridge passes it on.
        /// </summary>
        public static void Web(int number, string data)
        {
            if (!(Line(number).View is BatMobile.SDK.Controls.ExtendedWebView web))
                throw new ArgumentException($"line {number} is no web view");
            web.InvokeAction(data);
        }

        /// <summary>
        /// A tap at (x, y) of line <paramref name="number"/>: on a PDF plan, in the page's own units (what the line shows
        /// as its size), as the PDF renderer passes on a single tap; on a drawing canvas, a touch pressed and released there.
        /// </summary>
        public static void TapAt(int number, double x, double y)
        {
            switch (Line(number).View)
            {
                case DocumentView plan when plan.Transformer is PdfViewHandler handler:
                    handler.SendSingleTap(x, y);
                    break;
                case SKCanvasView canvas:
                    Draw(number, new[] { new SKPoint((float)x, (float)y) });
                    break;
                default:
                    throw new ArgumentException($"line {number} is no plan nor canvas");
            }
        }

        /// <summary>
        /// A long press on line <paramref name="number"/>: at (x, y) of a PDF plan's page, as the renderer passes on a long
        /// tap; on a pin or a drag-and-drop view, its long click as their renderers handle it.
        /// </summary>
        public static void Hold(int number, double? x = null, double? y = null)
        {
            switch (Line(number).View)
            {
                case DocumentView plan when plan.Transformer is PdfViewHandler handler && x.HasValue:
                    handler.SendLongTap(x.Value, y.Value);
                    break;
                case ExtendedButton pin:
                    _ = LongPressAsync(pin);
                    break;
                case DraggableView draggable:
                    // DraggableViewRenderer's long click: the click container's long click command.
                    Run(true, DraggableView.GetLongClickCommand(draggable.ClickContainer.Content), DraggableView.GetLongClickCommandParameter(draggable.ClickContainer.Content));
                    break;
                default:
                    throw new ArgumentException($"line {number} takes no long press");
            }
        }

        /// <summary>
        /// ExtendedButtonRenderer's long click: a pin dragged after a long press (its renderer's drag invoker) is long
        /// pressed for a second, then, with no drag started, the long press is confirmed.
        /// </summary>
        private static async Task LongPressAsync(ExtendedButton pin)
        {
            if (pin.IsDraggable && pin.DragMode == BatMobile.SDK.Controls.Buttons.DragMode.LongPressNeeded)
            {
                pin.LongPressed = true;
                pin.LongPressCommand?.Execute(pin.LongPressCommandParameter);
                await Task.Delay(1000);
            }
            pin.LongPressConfirmedCommand?.Execute(pin.LongPressConfirmedCommandParameter);
            pin.LongPressed = false;
        }

        /// <summary>
        /// Drags the pin or drag-and-drop view of line <paramref name="number"/> onto the droppable view of line
        /// <paramref name="target"/>, dropped at (x, y) of it, as their renderers and the droppable effect handle it.
        /// </summary>
        public static void Drag(int number, int target, double x = 0, double y = 0)
        {
            var drop = Line(target).View as VisualElement;
            if (drop == null || DroppableEffect.GetDropCommand(drop) == null)
                throw new ArgumentException($"line {target} takes no drop");
            var source = Line(number).View;
            switch (source)
            {
                case ExtendedButton pin when pin.IsDraggable:
                    if (pin.DragMode == BatMobile.SDK.Controls.Buttons.DragMode.LongPressNeeded)
                    {
                        pin.LongPressed = true;
                        pin.LongPressCommand?.Execute(pin.LongPressCommandParameter);
                    }
                    DragAndDrop.CurrentDragContext = pin.DragContext ?? pin.BindingContext;
                    break;
                case DraggableView draggable when draggable.IsDraggable:
                    // Dragged after a long press (its renderer's drag after hold), or at once.
                    draggable.LongPressed = draggable.DragMode == SolbeRia.XForms.SDK.Controls.DragAndDrop.DragMode.LongPressNeeded;
                    DraggableView.NotifyIsDraggingChanged(draggable);
                    DragAndDrop.CurrentDragContext = draggable.DragContext ?? draggable.BindingContext;
                    break;
                default:
                    throw new ArgumentException($"line {number} is not draggable");
            }
            // The droppable effect: the drag enters the view, is dropped there, and ends.
            bool canDrop = DroppableEffect.GetCanDrop(drop);
            if (canDrop)
            {
                if (drop.BindingContext is SolbeRia.XForms.SDK.Controls.TreeView.Tree.INode node)
                    DroppableEffect.SetDropContext(DroppableEffect.GetTargetParent(drop) ? node.Parent : node);
                DroppableEffect.GetActivatedAction(drop)?.Execute(drop, true);
                DroppableEffect.GetDropCommand(drop)?.Execute(new DroppableEffectArgs(null, DragAndDrop.CurrentDragContext, new Point(x, y), DroppableEffect.GetDropCommandParameter(drop)));
                DroppableEffect.GetDeactivatedAction(drop)?.Execute(drop, true);
            }
            DroppableEffect.SetDropContext(null);
            DraggableView.NotifyIsDraggingChanged(null);
            if (source is ExtendedButton dragged)
                dragged.LongPressed = false;
            else if (source is DraggableView draggedView)
                draggedView.LongPressed = false;
        }

        /// <summary>
        /// A finger drawn on the canvas of line <paramref name="number"/> through <paramref name="points"/> (in the canvas'
        /// pixels, the size its line shows): pressed, moved, released.
        /// </summary>
        public static void Draw(int number, SKPoint[] points)
        {
            if (!(Line(number).View is SKCanvasView canvas))
                throw new ArgumentException($"line {number} is no canvas");
            // A canvas that takes no touches of its own: a touch effect's platform side, on the canvas or the nearest layout
            // that holds it, reports the finger's touches on its view, in the view's units.
            for (Element e = canvas.EnableTouchEvents ? null : canvas; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && view.Effects.OfType<TouchEffect>().FirstOrDefault() is TouchEffect effect)
                {
                    void Send(TouchActionType type, SKPoint p) => effect.OnTouchAction(view, new TouchActionEventArgs(1, type, new Point(p.X / Device.Info.ScalingFactor, p.Y / Device.Info.ScalingFactor)));
                    Send(TouchActionType.Pressed, points[0]);
                    foreach (var point in points.Skip(1))
                        Send(TouchActionType.Moved, point);
                    Send(TouchActionType.Released, points[points.Length - 1]);
                    return;
                }
            }
            var touch = (ISKCanvasViewController)canvas;
            touch.OnTouch(new SKTouchEventArgs(1, SKTouchAction.Pressed, points[0], true));
            foreach (var point in points.Skip(1))
                touch.OnTouch(new SKTouchEventArgs(1, SKTouchAction.Moved, point, true));
            touch.OnTouch(new SKTouchEventArgs(1, SKTouchAction.Released, points[points.Length - 1], false));
        }

        /// <summary>
        /// A swipe on line <paramref name="number"/>: the swipe gesture recognizer of the view or its nearest ancestor
        /// that has one, else the nearest swipable layout (the carousels'), as its renderer reports it.
        /// </summary>
        public static void Swipe(int number, string direction)
        {
            for (var e = Line(number).View as Element; e != null && !(e is Page); e = e.Parent)
            {
                var swipe = (e as View)?.GestureRecognizers.OfType<SwipeGestureRecognizer>().FirstOrDefault(g => g.Direction.ToString().Equals(direction, StringComparison.OrdinalIgnoreCase));
                if (swipe != null)
                {
                    swipe.SendSwiped((View)e, swipe.Direction);
                    return;
                }
                var onSwipe = e.GetType().GetMethod("OnSwipeChanged");
                if (onSwipe != null && e.GetType().GetInterfaces().Any(i => i.Name == "ISwipable"))
                {
                    var args = onSwipe.GetParameters()[0].ParameterType;
                    var directions = args.GetProperty("Direction").PropertyType;
                    onSwipe.Invoke(e, new[] { Activator.CreateInstance(args, Point.Zero, Enum.Parse(directions, direction, true)) });
                    return;
                }
            }
            throw new ArgumentException($"line {number} takes no swipe");
        }

        /// <summary>What the camera of the scanner on screen reads: a QR code holding <paramref name="text"/>.</summary>
        public static void Scan(string text)
        {
            var scanner = Views(CurrentPage()).OfType<ZXingScannerView>().FirstOrDefault(v => v.IsVisible && v.IsScanning && v.IsAnalyzing);
            if (scanner == null)
                throw new ArgumentException("no scanner is scanning");
            scanner.RaiseScanResult(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE));
        }

        private static System.Collections.Generic.IEnumerable<Element> Views(Element element) =>
            element == null ? Enumerable.Empty<Element>() : new[] { element }.Concat(Children(element).SelectMany(Views));

        private static SKPoint[] Points(string[] numbers)
        {
            var values = numbers.Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            if (values.Length < 2 || values.Length % 2 != 0)
                throw new ArgumentException("give points as X Y pairs");
            return Enumerable.Range(0, values.Length / 2).Select(i => new SKPoint(values[2 * i], values[2 * i + 1])).ToArray();
        }
    }
}
