/*
 * Tests the PDF overlay and the layered PDF view against a one-page 200x300 plan shown in a
 * 400x600 view. Each test starts Forms with HostForms.Init and lays the views out by hand. It then
 * builds the plan in memory with PdfPig and waits for DocumentRendered. Taps and zoom are driven
 * through DocumentView's Notify methods and ZoomScale. Pins are given page fractions, where (0.25,
 * 0.25) is a quarter across and down. Results are read back as marker centres in view coordinates,
 * mask points in the unscaled page, or tapped points as fractions again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.PdfViewer.Droid;
using SolbeRia.XForms.PdfViewer.Layers;
using UglyToad.PdfPig.Writer;
using Xamarin.Forms;
using Xunit;
using MaskPath = Xamarin.Forms.Shapes.Path;

namespace BatMobile.Tests.PdfViewer
{
    /// <summary>
    /// Pins and layers over a plan: view and page coordinates, taps, and zoom. The plan is a
    /// 200x300 page in a 400x600 view, so it is first shown at scale 2 filling the view.
    /// </summary>
    public class OverlayTests
    {
        /// <summary>
        /// The smallest item the overlay can place: a fixed page-fraction position plus a
        /// visibility the marker tests toggle.
        /// </summary>
        private class Pin : IDocumentLocatable
        {
            public Pin(Point p) { DocumentX = p.X; DocumentY = p.Y; }
            public double DocumentX { get; }
            public double DocumentY { get; }
            public bool IsVisible { get; set; } = true;
        }

        /// <summary>A list that removes several pins with one notification, as a range collection does.</summary>
        private class BatchPins : ObservableCollection<object>
        {
            /// <summary>
            /// Removing through Items raises no per-item events. The single Remove event carries
            /// the items in the order passed and no starting index, so positions cannot be used to
            /// find the markers to drop. The test below expects the remaining marker to belong to
            /// the one item left.
            /// </summary>
            public void RemoveAll(params object[] items)
            {
                foreach (var item in items)
                    Items.Remove(item);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items));
            }
        }

        /// <summary>
        /// Builds a single 200x300 PDF page in memory and sets it as the view's source through the
        /// given setter.
        /// </summary>
        private static async Task LoadPlanAsync(DocumentView view, System.Action<Stream> setSource)
        {
            var builder = new PdfDocumentBuilder();
            builder.AddPage(200, 300);
            var rendered = new TaskCompletionSource<bool>();
            // The handler is subscribed before the source is set so a render that finishes at once
            // is not missed; TrySetResult tolerates repeated renders.
            view.DocumentRendered += (s, e) => rendered.TrySetResult(true);
            new PdfViewHandler(view);
            setSource(new MemoryStream(builder.Build()));
            // Fails the test if five seconds pass with no render.
            Assert.Same(rendered.Task, await Task.WhenAny(rendered.Task, Task.Delay(5000)));
        }

        private static async Task<(OverlayView, DocumentView, ObservableCollection<object>)> OverlayAsync(IEnumerable<IEnumerable<Point>> mask = null)
        {
            HostForms.Init();
            var doc = new DocumentView();
            var pins = new BatchPins();
            var overlay = new OverlayView
            {
                Content = doc,
                ItemTemplate = new DataTemplate(() => new BoxView { WidthRequest = 20, HeightRequest = 20 }),
                ItemsSource = pins,
                MaskAreas = mask
            };
            // With no platform Forms lays out no children, so the document gets its size here.
            overlay.Layout(new Rectangle(0, 0, 400, 600));
            // The document gets the overlay's full 400x600, so the 200x300 page first fits at
            // scale 2.
            doc.Layout(overlay.Bounds);
            await LoadPlanAsync(doc, s => doc.Source = s);
            return (overlay, doc, pins);
        }

        /// <summary>
        /// A marker's position is read from the AbsoluteLayout bounds the overlay assigned, in view
        /// coordinates.
        /// </summary>
        private static Point CentreOf(View view) => AbsoluteLayout.GetLayoutBounds(view).Center;

        /// <summary>
        /// One closed ring of four points, a quarter of the page wide and high, in page fractions.
        /// </summary>
        private static Point[][] Square(double x, double y) =>
            new[] { new[] { new Point(x, y), new Point(x + 0.25, y), new Point(x + 0.25, y + 0.25), new Point(x, y + 0.25) } };

        /// <summary>The corner where the mask's one hole starts, in the unscaled page (200x300).</summary>
        private static Point HoleOf(OverlayView overlay)
        {
            var mask = Assert.Single(overlay.Children.OfType<MaskPath>());
            // The hole is the mask geometry group's second child, and its start point is the
            // square's first corner in unscaled page units.
            return ((Xamarin.Forms.Shapes.PathGeometry) ((Xamarin.Forms.Shapes.GeometryGroup) mask.Data).Children[1]).Figures.Single().StartPoint;
        }

        [Fact]
        public async Task PinPlacedAtTapStaysOnItsPagePointWhenZoomed()
        {
            var (overlay, doc, pins) = await OverlayAsync();
            overlay.OverlayMode = OverlayMode.Input;
            overlay.InputModeTapEventCommand = new Command<Point>(p => pins.Add(new Pin(p)));

            // At scale 2 the page fills the view, so view (100, 150) is page (50, 75), which is
            // fraction (0.25, 0.25); the marker is centred on the tap.
            doc.NotifySingleTapped(100, 150);
            var pin = (Pin) Assert.Single(pins);
            Assert.Equal(new Point(0.25, 0.25), new Point(pin.DocumentX, pin.DocumentY));
            Assert.Equal(new Point(100, 150), CentreOf(overlay.Children[1]));

            // Twice the zoom about the view's centre: the page point moves from (100, 150) to (0, 0).
            doc.ZoomScale = 4;
            var centre = CentreOf(overlay.Children[1]);
            // Zooming from 2 to 4 about the view centre (200, 300) doubles each offset. (100, 150)
            // is offset (-100, -150), which becomes (-200, -300) and so lands at (0, 0).
            Assert.Equal(new Point(0, 0), centre);
            // Mapping that view point back gives the same fraction, so the marker stayed on its
            // page point.
            doc.TransformReversePosition(centre.X, centre.Y, out var x, out var y);
            Assert.Equal(new Point(0.25, 0.25), new Point(x, y));
        }

        [Fact]
        public async Task ShownMarkersTakeTouchesAndHiddenOnesDoNot()
        {
            var (overlay, _, _) = await OverlayAsync();

            // A new list's markers are built at once, before a pan or zoom places them.
            overlay.ItemsSource = new ObservableCollection<object> { new Pin(new Point(0.25, 0.25)), new Pin(new Point(0.5, 0.5)) { IsVisible = false } };
            // The new markers are children 1 and 2 in list order; the visible pin takes touches
            // and the hidden one is made input-transparent.
            Assert.False(overlay.Children[1].InputTransparent);
            Assert.True(overlay.Children[2].InputTransparent);
        }

        [Fact]
        public async Task TapsInBrowseModeOrOffThePageAreNotPassedOn()
        {
            var (overlay, doc, pins) = await OverlayAsync();
            Point? tapped = null, longTapped = null;
            overlay.InputModeTapEventCommand = new Command<Point>(p => tapped = p);
            overlay.LongTapCommand = new Command<Point>(p => longTapped = p);

            // In the default mode only the long tap is passed on, as a page fraction.
            doc.NotifySingleTapped(100, 150);
            doc.NotifyLongTapped(100, 150);
            Assert.Null(tapped);
            Assert.Equal(new Point(0.25, 0.25), longTapped);

            // At scale 1 the page is shown 200x300 in the middle of the view, from (100, 150).
            overlay.OverlayMode = OverlayMode.Input;
            // At scale 1 the page spans view x 100 to 300 and y 150 to 450. (50, 50) lies outside
            // it, while (150, 225) is page (50, 75), fraction (0.25, 0.25).
            doc.ZoomScale = 1;
            doc.NotifySingleTapped(50, 50);
            Assert.Null(tapped);
            doc.NotifySingleTapped(150, 225);
            Assert.Equal(new Point(0.25, 0.25), tapped);
        }

        [Fact]
        public async Task MaskAreasSetAfterTheRenderAreDrawnAndRemovingThemClearsTheMask()
        {
            var (overlay, _, _) = await OverlayAsync();

            // Mask points are kept in the unscaled page: (0.25, 0.25) gives (50, 75) and (0.5,
            // 0.5) gives (100, 150).
            overlay.MaskAreas = Square(0.25, 0.25);
            Assert.Equal(new Point(50, 75), HoleOf(overlay));
            overlay.MaskAreas = Square(0.5, 0.5);
            Assert.Equal(new Point(100, 150), HoleOf(overlay));
            // An empty set of areas removes the mask path altogether.
            overlay.MaskAreas = new Point[0][];
            Assert.Empty(overlay.Children.OfType<MaskPath>());
        }

        [Fact]
        public async Task MaskStaysWhenTheMarkersAreReplaced()
        {
            var (overlay, doc, _) = await OverlayAsync(Square(0.25, 0.25));
            Assert.Equal(new Point(50, 75), HoleOf(overlay));

            overlay.ItemsSource = new ObservableCollection<object> { new Pin(new Point(0.25, 0.25)) };
            // Zoom is applied as the path's Scale, so the hole's start stays at (50, 75) in page
            // units while Scale reads 4.
            doc.ZoomScale = 4;
            Assert.Equal(new Point(50, 75), HoleOf(overlay));
            Assert.Equal(4, overlay.Children.OfType<MaskPath>().Single().Scale);
        }

        [Fact]
        public async Task PinsRemovedTogetherTakeTheirOwnMarkers()
        {
            var (overlay, _, pins) = await OverlayAsync();
            var (a, b, c) = (new Pin(new Point(0.25, 0.25)), new Pin(new Point(0.5, 0.5)), new Pin(new Point(0.75, 0.75)));
            pins.Add(a);
            pins.Add(b);
            pins.Add(c);

            ((BatchPins) pins).RemoveAll(b, a);
            // Skipping the first child, exactly one marker remains, and it is bound to c.
            Assert.Same(c, Assert.Single(overlay.Children.Skip(1)).BindingContext);
        }

        [Fact]
        public async Task LayersFollowThePageAndTapsComeInPageCoordinates()
        {
            HostForms.Init();
            var view = new LayeredPdfView();
            var layer = new ScalablePdfContentLayer();
            view.Children.Add(layer);
            view.Layout(new Rectangle(0, 0, 400, 600));
            view.DocumentView.Layout(view.Bounds);
            await LoadPlanAsync(view.DocumentView, s => view.PdfSource = s);
            Point? tapped = null;
            view.SingleTapped += (s, e) => tapped = e.Point;

            // At zoom 4 the page is 800x1200 centred in the 400x600 view, so its top-left is at
            // (-200, -300). The layer keeps the 200x300 page size and follows the zoom only
            // through Scale and Translation.
            view.DocumentView.ZoomScale = 4;
            Assert.Equal((200d, 300d, 4d, -200d, -300d),
                (layer.WidthRequest, layer.HeightRequest, layer.Scale, layer.TranslationX, layer.TranslationY));
            // View (0, 0) lies 200 of 800 across and 300 of 1200 down the zoomed page, which is
            // fraction (0.25, 0.25); the exporter gives the same mapping.
            view.DocumentView.NotifySingleTapped(0, 0);
            Assert.Equal(new Point(0.25, 0.25), tapped);
            Assert.Equal(new Point(0.25, 0.25), view.PdfInfosExporter.TransformToDocumentPosition(0, 0));
        }
    }
}
