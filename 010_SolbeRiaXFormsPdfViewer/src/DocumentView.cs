/*
 * Hosts a PDF in a Xamarin.Forms view and mirrors a platform handler's state into bindable
 * properties. The handler reports gestures and load events through the Notify methods. Those
 * methods raise the view's events and call ComputePdfVisualState, which copies the reference
 * point, visible bounds, zoom and size from the handler into properties. In the other direction,
 * the property-changed callbacks for Source, ZoomScale, CurrentReferencePoint and
 * ReferencePointToMoveTo push values to the handler, and CanUpdateProperties keeps zoom writes
 * from echoing back while the view reads from the handler. A Source change and a handler swap
 * share one cancellation source, so each load they start cancels the previous one.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    public class DocumentView : ContentView, IDocumentView
    {
        /// <summary>
        /// Length in milliseconds of the animation run when ReferencePointToMoveTo changes, and of
        /// the delay awaited after committing it.
        /// </summary>
        protected static readonly uint ReferencePointToMoveChangedAnimation = 100;

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(
                propertyName: nameof(Source),
                returnType: typeof(Stream),
                declaringType: typeof(DocumentView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: SourceHasChanged
            );

        /// <summary>
        /// Two-way: the view writes the handler's reference point here, and a binding that sets it
        /// moves the handler through OnCurrentReferencePointChanged.
        /// </summary>
        public static readonly BindableProperty CurrentReferencePointProperty =
            BindableProperty.Create(
                propertyName: nameof(CurrentReferencePoint),
                returnType: typeof(Point),
                declaringType: typeof(DocumentView),
                defaultValue: Point.Zero,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnCurrentReferencePointChanged
            );

        /// <summary>
        /// Filled by ComputeVisiblePDFBounds and flowing only out to a bound source.
        /// </summary>
        public static readonly BindableProperty VisiblePDFBoundsProperty =
            BindableProperty.Create(
                propertyName: nameof(VisiblePDFBounds),
                returnType: typeof(Rectangle),
                declaringType: typeof(DocumentView),
                defaultValue: Rectangle.Zero,
                defaultBindingMode: BindingMode.OneWayToSource
            );

        /// <summary>
        /// NaN by default, so any first non-NaN value counts as a change; writes reach the handler
        /// only while CanUpdateProperties is true.
        /// </summary>
        public static readonly BindableProperty ZoomScaleProperty =
            BindableProperty.Create(
                propertyName: nameof(ZoomScale),
                returnType: typeof(float),
                declaringType: typeof(DocumentView),
                defaultValue: float.NaN,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnZoomScaleChanged
            );

        /// <summary>
        /// Target for an animated move: setting it slides the handler's reference point from
        /// CurrentReferencePoint to the new point over ReferencePointToMoveChangedAnimation
        /// milliseconds.
        /// </summary>
        public static readonly BindableProperty ReferencePointToMoveToProperty =
            BindableProperty.Create(
                propertyName: nameof(ReferencePointToMoveTo),
                returnType: typeof(Point),
                declaringType: typeof(DocumentView),
                defaultValue: Point.Zero,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnReferencePointToMoveToChanged
            );

        /// <summary>
        /// Set in the constructor and sent only out to a bound source; NotifyDocumentLoaded raises
        /// its change again so the binding re-reads it.
        /// </summary>
        public static readonly BindableProperty PDFInfosExporterProperty =
            BindableProperty.Create(
                propertyName: nameof(PDFInfosExporter),
                returnType: typeof(PdfInfosExporter),
                declaringType: typeof(DocumentView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWayToSource
            );

        public static readonly BindableProperty CurrentPDFSizeProperty =
            BindableProperty.Create(
                propertyName: nameof(CurrentPDFSize),
                returnType: typeof(Size),
                declaringType: typeof(DocumentView),
                defaultValue: Size.Zero,
                defaultBindingMode: BindingMode.OneWayToSource
            );

        public static readonly BindableProperty DocumentSizeProperty =
            BindableProperty.Create(
                propertyName: nameof(DocumentSize),
                returnType: typeof(Size),
                declaringType: typeof(DocumentView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay
            );

        public static BindableProperty CurrentPageProperty = BindableProperty.Create(
            nameof(CurrentPage), typeof(int), typeof(DocumentView), 0, BindingMode.OneWay);

        public static BindableProperty PageCountProperty =
            BindableProperty.Create(nameof(PageCount), typeof(int), typeof(DocumentView),
                0, BindingMode.OneWay);

        /// <summary>
        /// Set from each LoadDocAsync result in SourceHasChanged and OnHandlerChange, and sent out
        /// to a bound source.
        /// </summary>
        public static BindableProperty LastErrorProperty =
            BindableProperty.Create(nameof(LastError), typeof(ErrorType), typeof(DocumentView),
                ErrorType.OK, BindingMode.OneWayToSource);

        /// <summary>
        /// Raised by NotifyPositionChange after the visual-state properties have been refreshed
        /// from the handler.
        /// </summary>
        public event EventHandler PositionsChanged;
        public event EventHandler ZoomStarted;
        public event EventHandler ZoomStopped;
        public event EventHandler ZoomChanged;
        public event EventHandler MoveStarted;
        public event EventHandler MoveStopped;
        public event EventHandler Moved;
        public event EventHandler DocumentLoaded;
        public event EventHandler DocumentSourceChanged;
        public event EventHandler DocumentRendered;

        public event EventHandler<PointEventArgs> SingleTapped;
        public event EventHandler<PointEventArgs> LongTapped;
        public event EventHandler<PointEventArgs> MoveTried;
        public event EventHandler TouchUp;

        /// <summary>
        /// Reference point and scale captured when a gesture starts or ends; NotifyZoomChanged
        /// compares against them to decide whether a zoom or move has really begun.
        /// </summary>
        private Point _startMovePoint;
        private float _startZoom;
        /// <summary>
        /// True from the first detected change until the stop notification; they limit the Started
        /// events to one per gesture.
        /// </summary>
        private bool _moveStarted;
        private bool _zoomStarted;

        /// <summary>
        /// Clears CanUpdateProperties while ComputePdfVisualState copies the handler's state into
        /// properties, so the ZoomScale write is not sent back to the handler; the flag is left
        /// true on return whatever it was before.
        /// </summary>
        public void NotifyPositionChange()
        {
            CanUpdateProperties = false;
            Transformer?.Reset();
            ComputePdfVisualState();
            PositionsChanged?.Invoke(this, new EventArgs());
            CanUpdateProperties = true;
        }

        /// <summary>
        /// Records the baseline for NotifyZoomChanged and blocks ZoomScale writes to the handler;
        /// no Started event fires yet, because the gesture may not change anything.
        /// </summary>
        public void NotifyZoomStart()
        {
            if (Handler == null)
                return;
            _startMovePoint = Handler.GetCurrentReferencePoint();
            _startZoom = Handler.GetPDFScale();
            CanUpdateProperties = false;
        }

        /// <summary>
        /// Ends both a zoom and any move that came with it, raising both stop events, then takes
        /// the handler's current point and scale as the baseline for the next gesture.
        /// </summary>
        public void NotifyZoomStop()
        {
            if (Handler == null)
                return;
            _moveStarted = false;
            _zoomStarted = false;
            CanUpdateProperties = true;
            NotifyPositionChange();
            ZoomStopped?.Invoke(this, new EventArgs());
            MoveStopped?.Invoke(this, new EventArgs());
            _startMovePoint = Handler.GetCurrentReferencePoint();
            _startZoom = Handler.GetPDFScale();
        }

        /// <summary>
        /// Started events fire at most once per gesture, on the first call where the scale differs
        /// from the baseline or the point has moved; e.g. a pinch that keeps the scale at 1.5 but
        /// shifts the point raises MoveStarted and Moved only, not ZoomStarted.
        /// </summary>
        public void NotifyZoomChanged()
        {
            if (Handler == null)
                return;
            if (!_zoomStarted && _startZoom != Handler.GetPDFScale())
            {
                _zoomStarted = true;
                ZoomStarted?.Invoke(this, new EventArgs());
            }

            if (!_moveStarted && _startMovePoint.Distance(Handler.GetCurrentReferencePoint()) > 0)
            {
                _moveStarted = true;
                MoveStarted?.Invoke(this, new EventArgs());
            }

            if (_moveStarted)
                Moved?.Invoke(this, new EventArgs());
            if (_zoomStarted)
                ZoomChanged?.Invoke(this, new EventArgs());

            // Properties are refreshed only once something has changed, so a pinch that does
            // nothing leaves bound values untouched.
            if (_moveStarted || _zoomStarted)
                NotifyPositionChange();
        }

        /// <summary>
        /// Unlike a zoom, a move counts as started at once, with no comparison against the
        /// baseline.
        /// </summary>
        public void NotifyMoveStart()
        {
            if (Handler == null)
                return;
            _startMovePoint = Handler.GetCurrentReferencePoint();
            CanUpdateProperties = false;
            _moveStarted = true;
            MoveStarted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Refreshes the properties before raising MoveStopped, so handlers of that event read the
        /// final values, then re-baselines the start point.
        /// </summary>
        public void NotifyMoveStop()
        {
            if (Handler == null)
                return;
            _moveStarted = false;
            NotifyPositionChange();
            MoveStopped?.Invoke(this, new EventArgs());
            CanUpdateProperties = true;
            _startMovePoint = Handler.GetCurrentReferencePoint();
        }

        /// <summary>
        /// Lets the handler report moves without an explicit start: when a handler is set, the
        /// first call starts the move, so MoveStarted comes before Moved.
        /// </summary>
        public void NotifyMoved()
        {
            if (!_moveStarted)
                NotifyMoveStart();
            Moved?.Invoke(this, new EventArgs());
            NotifyPositionChange();
        }

        /// <summary>
        /// Resets the transformer for the new document and re-enables ZoomScale writes to the
        /// handler, which are off from construction until this call, a position change or a gesture
        /// stop.
        /// </summary>
        public void NotifyDocumentLoaded()
        {
            Transformer?.Reset();
            DocumentLoaded?.Invoke(this, new EventArgs());
            OnPropertyChanged(nameof(PDFInfosExporter));
            CanUpdateProperties = true;
        }

        public void NotifyMoveTried(int vx, int vy)
        {
            MoveTried?.Invoke(this, new PointEventArgs(new Point(vx, vy)));
        }

        public void NotifyDocumentRendered()
        {
            Transformer?.Reset();
            DocumentRendered?.Invoke(this, new EventArgs());
        }

        public void NotifySingleTapped(float x, float y)
        {
            SingleTapped?.Invoke(this, new PointEventArgs(new Point(x, y)));
        }

        public void NotifyLongTapped(float x, float y)
        {
            LongTapped?.Invoke(this, new PointEventArgs(new Point(x, y)));
        }

        public void NotifyDocumentSourceChanged()
        {
            ComputePdfVisualState();
            DocumentSourceChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raises TouchUp with null arguments rather than an EventArgs instance, so subscribers
        /// must not dereference them.
        /// </summary>
        public void NotifyTouchUp()
        {
            TouchUp?.Invoke(this, null);
        }

        /// <summary>
        /// Gates OnZoomScaleChanged: false until the first load or position refresh, and cleared
        /// again when a gesture starts.
        /// </summary>
        public bool CanUpdateProperties { get; private set; }

        public PdfInfosExporter PDFInfosExporter
        {
            get => (PdfInfosExporter) GetValue(PDFInfosExporterProperty);
            set => SetValue(PDFInfosExporterProperty, value);
        }

        public Size DocumentSize
        {
            get => (Size) GetValue(DocumentSizeProperty);
            set => SetValue(DocumentSizeProperty, value);
        }

        /// <summary>
        /// Optional document-to-view mapping; when null, TransformPosition and
        /// TransformReversePosition scale by the view size instead. It is reset when the size,
        /// document or position changes.
        /// </summary>
        public IDocumentPositionTransformer Transformer { get; set; }

        protected INativeHandler _handler;

        /// <summary>
        /// Only settable from outside: assigning a handler unloads the old one's document and loads
        /// Source into the new one via OnHandlerChange.
        /// </summary>
        public INativeHandler Handler
        {
            private get => _handler;
            set
            {
                var oldValue = _handler;
                _handler = value;
                OnHandlerChange(oldValue, value);
            }
        }

        public int CurrentPage
        {
            get { return (int) GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public int PageCount
        {
            get { return (int) GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        public Stream Source
        {
            get { return (Stream) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ErrorType LastError
        {
            get { return (ErrorType) GetValue(LastErrorProperty); }
            private set { SetValue(LastErrorProperty, value); }
        }

        public Point CurrentReferencePoint
        {
            get => (Point) GetValue(CurrentReferencePointProperty);
            set => SetValue(CurrentReferencePointProperty, value);
        }

        public Point ReferencePointToMoveTo
        {
            get => (Point) GetValue(ReferencePointToMoveToProperty);
            set => SetValue(ReferencePointToMoveToProperty, value);
        }

        public float ZoomScale
        {
            get => (float) GetValue(ZoomScaleProperty);
            set => SetValue(ZoomScaleProperty, value);
        }

        public Rectangle VisiblePDFBounds
        {
            get => (Rectangle) GetValue(VisiblePDFBoundsProperty);
            set => SetValue(VisiblePDFBoundsProperty, value);
        }

        public Size CurrentPDFSize
        {
            get => (Size) GetValue(CurrentPDFSizeProperty);
            set => SetValue(CurrentPDFSizeProperty, value);
        }

        /// <summary>
        /// Replaced on every ReferencePointToMoveTo change; cancelling it, including through
        /// PdfInfosExporter, stops the running animation from moving the handler any further.
        /// </summary>
        public CancellationTokenSource MovingAnimationToken { get; set; }

        private static async void OnReferencePointToMoveToChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (bindable is DocumentView docView && newValue is Point newPt)
            {
                docView.MovingAnimationToken = new CancellationTokenSource();
                Animation xAnimation = null, yAnimation = null;
                // Each axis animates only if it differs; the x animation pins y to its target and
                // the y animation pins x, so while both run, each tick sends a point with one axis
                // already at the target.
                if (newPt.X != docView.CurrentReferencePoint.X)
                    xAnimation = new Animation(v => { docView.SetCurrentReferencePoint(v, newPt.Y); },
                        docView.CurrentReferencePoint.X, newPt.X, Easing.Linear);
                if (newPt.Y != docView.CurrentReferencePoint.Y )
                    yAnimation = new Animation(v => { docView.SetCurrentReferencePoint(newPt.X, v); },
                        docView.CurrentReferencePoint.Y, newPt.Y, Easing.Linear);

                var animation = new Animation();
                if (xAnimation != null) animation.Add(0, 1, xAnimation);
                if (yAnimation != null) animation.Add(0, 1, yAnimation);

                // Runs under the name "pdf" at 16 ms per frame for
                // ReferencePointToMoveChangedAnimation milliseconds, owned by this view.
                animation.Commit(docView, "pdf", 16, ReferencePointToMoveChangedAnimation,
                    Easing.Linear);

                await Task.Delay((int) ReferencePointToMoveChangedAnimation);
            }
        }

        /// <summary>
        /// Pushes a bound zoom to the handler only while CanUpdateProperties is set, so values
        /// copied from the handler in NotifyPositionChange do not loop back.
        /// </summary>
        private static void OnZoomScaleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DocumentView docView && docView.CanUpdateProperties)
                docView.Handler?.SetPDFScale((float) newValue);
        }

        /// <summary>
        /// Compares at two decimals, so a change from 10.004 to 10.001 is not sent; unlike zoom,
        /// this push is not gated by CanUpdateProperties, so a value read from the handler that
        /// differs at two decimals is sent back to it.
        /// </summary>
        private static void OnCurrentReferencePointChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DocumentView docView && newValue is Point newPt)
            {
                if (oldValue is Point oldPt)
                {
                    if (System.Math.Round(oldPt.X, 2) != System.Math.Round(newPt.X, 2) ||
                        System.Math.Round(oldPt.Y, 2) != System.Math.Round(newPt.Y, 2))
                        docView.Handler?.SetCurrentReferencePoint(newPt);
                }
            }
        }

        /// <summary>
        /// Ignores an unchanged reference and does nothing without a handler; in that case
        /// OnHandlerChange loads Source once a handler is assigned. Any load still running from an
        /// earlier change or handler swap is cancelled before unloading.
        /// </summary>
        private static async void SourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DocumentView) || oldValue == newValue)
                return;
            var _this = bindable as DocumentView;
            if (_this.Handler == null)
                return;
            _this._tokenSource?.Cancel();
            _this._tokenSource?.Dispose();
            var tokenSource = new CancellationTokenSource();
            _this._tokenSource = tokenSource;
            var token = tokenSource.Token;

            await _this.Handler.UnloadDocAsync();

            // A newer source change during the unload supersedes this one, so stop here.
            if (token.IsCancellationRequested)
                return;

            // A null source only unloads; the visual state is still recomputed and
            // DocumentSourceChanged is still raised.
            if (newValue != null)
                if (newValue is Stream newStreamValue)
                    _this.LastError = await _this.Handler.LoadDocAsync(newStreamValue, token);

            _this.NotifyDocumentSourceChanged();
        }

        /// <summary>
        /// Called from animation ticks; it writes straight to the handler and not to
        /// CurrentReferencePoint, which follows only when ComputePdfVisualState next reads the
        /// handler.
        /// </summary>
        private void SetCurrentReferencePoint(double x, double y)
        {
            if (!MovingAnimationToken.IsCancellationRequested)
                Handler.SetCurrentReferencePoint(new Point(x, y));
        }

        /// <summary>
        /// Shared by SourceHasChanged and OnHandlerChange: whichever starts a load first cancels
        /// and disposes the previous source.
        /// </summary>
        protected CancellationTokenSource _tokenSource;

        /// <summary>
        /// Cancels any pending load, awaits the old handler's unload, then loads the current Source
        /// into the new handler with the fresh token; unlike SourceHasChanged, it neither checks
        /// the token after unloading nor raises DocumentSourceChanged.
        /// </summary>
        private async void OnHandlerChange(INativeHandler oldValue, INativeHandler newValue)
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();

            var tokenSource = new CancellationTokenSource();
            _tokenSource = tokenSource;
            var token = tokenSource.Token;
            if (oldValue != null)
            {
                await oldValue.UnloadDocAsync();
            }

            if (Source != null && newValue != null)
            {
                LastError = await newValue.LoadDocAsync(Source, token);
            }
        }

        private void ComputeZoomScale()
        {
            if (Handler == null)
                return;
            ZoomScale = Handler.GetPDFScale();
        }

        private void ComputeCurrentPdfSize()
        {
            if (Handler == null)
                return;
            CurrentPDFSize = Handler.GetPDFCurrentSize();
        }

        /// <summary>
        /// A new view size invalidates any document-to-view mapping the transformer holds.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Transformer?.Reset();
        }


        /// <summary>
        /// CurrentReferencePoint is read from the handler first, because ComputeVisiblePDFBounds
        /// uses it.
        /// </summary>
        public void ComputePdfVisualState()
        {
            if (Handler == null)
                return;
            CurrentReferencePoint = Handler.GetCurrentReferencePoint();
            ComputeVisiblePDFBounds();
            ComputeZoomScale();
            ComputeCurrentPdfSize();
        }

        public void SetIsMoveEnabled(bool isEnabled)
        {
            Handler?.SetIsMoveEnabled(isEnabled);
        }

        /// <summary>
        /// A negative reference coordinate becomes the visible origin, and the extent is the PDF
        /// size reduced by positive offsets and by any overflow past the view. E.g. X = -50, PDF
        /// width 400, view width 300: origX is 50, endX starts at 400, leftSpace = 300 - 450 =
        /// -150, so endX becomes 250, giving X 50 and Width 250.
        /// </summary>
        public void ComputeVisiblePDFBounds()
        {
            if (Handler == null)
                return;

            var origX = (CurrentReferencePoint.X < 0 ? Math.Abs(CurrentReferencePoint.X) : 0);
            var origY = (CurrentReferencePoint.Y < 0 ? Math.Abs(CurrentReferencePoint.Y) : 0);

            var pdfSize = Handler.GetPDFCurrentSize();
            var endX = pdfSize.Width;
            var endY = pdfSize.Height;

            if (CurrentReferencePoint.X > 0)
                endX -= CurrentReferencePoint.X;
            if (CurrentReferencePoint.Y > 0)
                endY -= CurrentReferencePoint.Y;
            var leftSpace = Width - (pdfSize.Width - CurrentReferencePoint.X);
            if (leftSpace < 0)
                endX -= Math.Abs(leftSpace);
            var upSpace = Height - (pdfSize.Height - CurrentReferencePoint.Y);
            if (upSpace < 0)
                endY -= Math.Abs(upSpace);

            VisiblePDFBounds = new Rectangle()
            {
                X = origX,
                Y = origY,
                Width = endX,
                Height = endY
            };
        }


        /// <summary>
        /// Values in [-1, 1] are fractions of the current PDF size divided by the scale, and other
        /// values are absolute offsets. E.g. width 800, scale 2, vx 0.5: dx = 800 * 0.5 / 2 = 200,
        /// while vx 2 moves by 2. The new point reaches the handler through
        /// OnCurrentReferencePointChanged.
        /// </summary>
        public void TranslateXYView(double vx, double vy)
        {
            if (Handler == null)
                return;
            var dx = vx;
            var dy = vy;
            var pdfSize = Handler.GetPDFCurrentSize();
            if (vx >= -1 && vx <= 1)
                dx = pdfSize.Width * vx / Handler.GetPDFScale();
            if (vy >= -1 && vy <= 1)
                dy = pdfSize.Height * vy / Handler.GetPDFScale();
            CurrentReferencePoint =
                new Point(CurrentReferencePoint.X + dx,
                    CurrentReferencePoint.Y + dy);
        }

        /// <summary>
        /// A fractional vy is scaled by both the width and the height and the smaller result is
        /// taken; e.g. width 600, height 800, scale 1: vy 0.5 gives 300, but vy -0.5 gives -400.
        /// </summary>
        public void TranslateYView(double vy)
        {
            if (Handler == null)
                return;
            var pdfSize = Handler.GetPDFCurrentSize();
            var dy = vy;
            if (vy >= -1 && vy <= 1)
            {
                var factorDy = pdfSize.Width * vy / Handler.GetPDFScale();
                var factorDyWidth = pdfSize.Height * vy / Handler.GetPDFScale();
                dy = Math.Min(factorDy, factorDyWidth);
            }

            CurrentReferencePoint =
                new Point(CurrentReferencePoint.X,
                    CurrentReferencePoint.Y + dy);
        }

        /// <summary>
        /// Uses the same rule as TranslateYView on the x axis: with width 600, height 800 and scale
        /// 1, vx 0.25 moves by 150.
        /// </summary>
        public void TranslateXView(double vx)
        {
            if (Handler == null)
                return;
            var pdfSize = Handler.GetPDFCurrentSize();
            var dx = vx;
            if (vx >= -1 && vx <= 1)
            {
                var factorDx = pdfSize.Width * vx / Handler.GetPDFScale();
                var factorDxHeight = pdfSize.Height * vx / Handler.GetPDFScale();
                dx = Math.Min(factorDx, factorDxHeight);
            }

            CurrentReferencePoint = new Point(
                CurrentReferencePoint.X + dx,
                CurrentReferencePoint.Y);
        }

        /// <summary>
        /// Without a transformer, document coordinates are fractions of the view: (0.5, 0.5) in a
        /// 300x400 view maps to (150, 200).
        /// </summary>
        public void TransformPosition(double documentX, double documentY,
            out double viewX, out double viewY)
        {
            if (Transformer != null)
            {
                Transformer.Transform(documentX, documentY, out viewX, out viewY);
                return;
            }

            viewX = documentX * Width;
            viewY = documentY * Height;
        }

        /// <summary>
        /// Inverse of TransformPosition; a view with zero width or height yields (0, 0) instead of
        /// dividing by zero.
        /// </summary>
        public void TransformReversePosition(double viewX, double viewY,
            out double documentX, out double documentY)
        {
            if (Transformer != null)
            {
                Transformer.TransformReverse(viewX, viewY, out documentX, out documentY);
                return;
            }

            if (Width != 0 && Height != 0)
            {
                documentX = viewX / Width;
                documentY = viewY / Height;
            }
            else
            {
                documentX = 0;
                documentY = 0;
            }
        }

        /// <summary>
        /// The exporter receives getters rather than values, so it reads the properties' current
        /// state each time it is asked.
        /// </summary>
        public DocumentView()
        {
            BackgroundColor = Color.FromHex("#b2b2b2");
            PDFInfosExporter =
                new PdfInfosExporter(
                    () => VisiblePDFBounds,
                    () => ZoomScale,
                    () => CurrentReferencePoint,
                    () => CurrentPDFSize,
                    () => DocumentSize,
                    () => MovingAnimationToken);
        }
    }
}
