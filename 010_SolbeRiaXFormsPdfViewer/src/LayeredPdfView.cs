/*
 * Wraps a DocumentView in a Grid and relays its events. Bindable properties push the source, a
 * target point and move permission down into the view, while PdfInfosExporter, ViewerWidth and
 * ViewerHeight flow back out through one-way-to-source bindings. On load, the visual state is
 * computed before the layers get their matrix and before DocumentLoaded is raised. Layers whose
 * DisplayOnMove is false are hidden between MoveStarted and MoveStopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// A DocumentView with the PdfContentLayer children laid over it. Each move or zoom of the
    /// document hands the layers a new matrix; taps are raised in page-relative coordinates.
    /// </summary>
    public class LayeredPdfView : Grid
    {
        /// <summary>
        /// Each new stream is passed straight to the inner view's Source; no loading happens in
        /// this class.
        /// </summary>
        public static readonly BindableProperty PdfSourceProperty = BindableProperty.Create(nameof(PdfSource),
            typeof(Stream), typeof(LayeredPdfView), null, propertyChanged: (b, o, n) => ((LayeredPdfView) b)._documentView.Source = (Stream) n);

        /// <summary>
        /// OneWayToSource: the control writes its exporter out to the bound source, from the
        /// constructor and again after each load, and never reads a value back from the binding.
        /// </summary>
        public static readonly BindableProperty PdfInfosExporterProperty = BindableProperty.Create(nameof(PdfInfosExporter),
            typeof(PdfInfosExporter), typeof(LayeredPdfView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty MoveToPointProperty = BindableProperty.Create(nameof(MoveToPoint),
            typeof(Point), typeof(LayeredPdfView), Point.Zero, propertyChanged: (b, o, n) => ((LayeredPdfView) b)._documentView.ReferencePointToMoveTo = (Point) n);

        /// <summary>
        /// Both sizes are written only in OnSizeAllocated and only flow out to the binding source.
        /// </summary>
        public static readonly BindableProperty ViewerHeightProperty = BindableProperty.Create(nameof(ViewerHeight),
            typeof(double), typeof(LayeredPdfView), 0d, BindingMode.OneWayToSource);

        public static readonly BindableProperty ViewerWidthProperty = BindableProperty.Create(nameof(ViewerWidth),
            typeof(double), typeof(LayeredPdfView), 0d, BindingMode.OneWayToSource);

        /// <summary>
        /// Whether the document may be moved by the finger; false while an item is dragged.
        /// </summary>
        public static readonly BindableProperty IsMovingProperty = BindableProperty.Create(nameof(IsMoving),
            typeof(bool), typeof(LayeredPdfView), true, propertyChanged: (b, o, n) => ((LayeredPdfView) b)._documentView.SetIsMoveEnabled((bool) n));

        public static readonly BindableProperty ConnectionDisabledProperty = BindableProperty.Create(nameof(ConnectionDisabled),
            typeof(bool), typeof(LayeredPdfView), false);

        public static readonly BindableProperty DownloadAgainCommandProperty = BindableProperty.Create(nameof(DownloadAgainCommand),
            typeof(Command), typeof(LayeredPdfView));

        public event EventHandler<PointEventArgs> SingleTapped;
        public event EventHandler<PointEventArgs> LongTapped;
        public event EventHandler<PointEventArgs> MoveTried;
        public event EventHandler TouchUp;
        public event EventHandler DocumentLoaded;
        public event EventHandler DocumentRendered;

        private readonly DocumentView _documentView = new DocumentView();

        public Stream PdfSource { get => (Stream) GetValue(PdfSourceProperty); set => SetValue(PdfSourceProperty, value); }

        public PdfInfosExporter PdfInfosExporter { get => (PdfInfosExporter) GetValue(PdfInfosExporterProperty); set => SetValue(PdfInfosExporterProperty, value); }

        public Point MoveToPoint { get => (Point) GetValue(MoveToPointProperty); set => SetValue(MoveToPointProperty, value); }

        public double ViewerHeight { get => (double) GetValue(ViewerHeightProperty); set => SetValue(ViewerHeightProperty, value); }

        public double ViewerWidth { get => (double) GetValue(ViewerWidthProperty); set => SetValue(ViewerWidthProperty, value); }

        public bool IsMoving { get => (bool) GetValue(IsMovingProperty); set => SetValue(IsMovingProperty, value); }

        public bool ConnectionDisabled { get => (bool) GetValue(ConnectionDisabledProperty); set => SetValue(ConnectionDisabledProperty, value); }

        public Command DownloadAgainCommand { get => (Command) GetValue(DownloadAgainCommandProperty); set => SetValue(DownloadAgainCommandProperty, value); }

        /// <summary>
        /// The view that the platform renderer drives (it sets its Handler).
        /// </summary>
        public DocumentView DocumentView => _documentView;

        public LayeredPdfView()
        {
            Children.Add(_documentView);
            // Published at once, so a binding has an exporter before any document loads; it is
            // assigned again after each load.
            PdfInfosExporter = _documentView.PDFInfosExporter;
            _documentView.PositionsChanged += (s, e) => UpdateLayers();
            // A source change notifies each layer but sends no new matrix; that waits for the next
            // position change or load.
            _documentView.DocumentSourceChanged += (s, e) => Layers.ForEach(l => l.OnSourceChanged());
            _documentView.MoveStarted += (s, e) => ShowLayersOnMove(false);
            _documentView.MoveStopped += (s, e) => ShowLayersOnMove(true);
            _documentView.SingleTapped += (s, e) => SingleTapped?.Invoke(this, new PointEventArgs(ToDocument(e.Point)));
            _documentView.LongTapped += (s, e) => LongTapped?.Invoke(this, new PointEventArgs(ToDocument(e.Point)));
            _documentView.MoveTried += (s, e) => MoveTried?.Invoke(this, e);
            _documentView.TouchUp += (s, e) => TouchUp?.Invoke(this, e);
            _documentView.DocumentRendered += (s, e) => DocumentRendered?.Invoke(this, e);
            _documentView.DocumentLoaded += (s, e) =>
            {
                // The layers get their matrix first: DocumentLoaded handlers read it.
                _documentView.ComputePdfVisualState();
                UpdateLayers();
                // Assigned again so the bound exporter is the view's current one after loading,
                // before DocumentLoaded handlers run.
                PdfInfosExporter = _documentView.PDFInfosExporter;
                DocumentLoaded?.Invoke(this, e);
            };
        }

        /// <summary>
        /// Looked up from Children on each use and copied to a list, so layers added or removed at
        /// any time are seen, and ForEach works on a snapshot.
        /// </summary>
        private List<PdfContentLayer> Layers => Children.OfType<PdfContentLayer>().ToList();

        private Point ToDocument(Point viewPoint)
        {
            _documentView.TransformReversePosition(viewPoint.X, viewPoint.Y, out var x, out var y);
            return new Point(x, y);
        }

        private void ShowLayersOnMove(bool isVisible)
        {
            // Layers with DisplayOnMove true are never touched here; the others are hidden on
            // MoveStarted and made visible on MoveStopped, even if other code had hidden them.
            foreach (var layer in Layers.Where(l => !l.DisplayOnMove))
                layer.IsVisible = isVisible;
        }

        /// <summary>
        /// The page's top-left corner lies at minus the reference point, the view origin in
        /// displayed page coordinates.
        /// </summary>
        private void UpdateLayers()
        {
            // Example: reference (300, 40) puts the page corner at (-300, -40) in the view, so
            // page-relative point (0.5, 0.5) on a page shown 800x400 lands at (-300 + 400, -40 +
            // 200) = (100, 160).
            var reference = _documentView.CurrentReferencePoint;
            // One matrix object is shared by every layer in this pass; a layer that changes its
            // fields changes them for the others too.
            var matrix = new PlanTransformationMatrix
            {
                XTranslation = (float) -reference.X,
                YTranslation = (float) -reference.Y,
                Width = _documentView.CurrentPDFSize.Width,
                Height = _documentView.CurrentPDFSize.Height,
                Zoom = _documentView.ZoomScale
            };
            foreach (var layer in Layers)
            {
                // Reassigned on each update, so layers added after a load still get the exporter
                // with their first matrix.
                layer.PdfInfosExporter = _documentView.PDFInfosExporter;
                layer.Matrix = matrix;
                layer.OnMatrixChanged();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Reports the size the Grid was given; before the first layout both stay at their
            // default 0.
            ViewerWidth = width;
            ViewerHeight = height;
        }
    }
}
