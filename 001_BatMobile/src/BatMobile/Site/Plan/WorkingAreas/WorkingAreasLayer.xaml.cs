/*
 * Draws a near-opaque white overlay over a PDF page, with the working areas laid on top of a
 * rectangle covering the whole layer. Each area is a list of points that are multiplied by
 * WidthRequest and HeightRequest when drawn. Overlapping areas are first merged with PolyBool
 * unions, so each remaining polygon becomes one figure. The overlay is rebuilt from scratch
 * whenever the point list is replaced or its collection raises a change, when the base layer
 * initialises its size, and when the PDF source changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.PdfViewer.Layers;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using MoreLinq;
using PolyBool;
using Point = Xamarin.Forms.Point;
using Polygon = PolyBool.Polygon;
using Region = PolyBool.Region;

namespace BatMobile.Site.Plan.WorkingAreas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkingAreasLayer : ScalablePdfContentLayer
    {
        /// <summary>
        /// Two-way bindable list of areas; its change callback rewires collection events and
        /// redraws.
        /// </summary>
        public static readonly BindableProperty WorkingAreasPointsProperty = BindableProperty.Create(
            nameof(WorkingAreasPoints), typeof(IEnumerable<IEnumerable<Point>>), typeof(WorkingAreasLayer), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnWorkingAreasPointsChanged);

        public IEnumerable<IEnumerable<Point>> WorkingAreasPoints
        {
            get => (IEnumerable<IEnumerable<Point>>)GetValue(WorkingAreasPointsProperty);
            set => SetValue(WorkingAreasPointsProperty, value);
        }

        public Geometry PathData { get; private set; }

        public WorkingAreasLayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moves the handler from the old collection to the new one, so only the current observable
        /// collection triggers redraws.
        /// </summary>
        private static void OnWorkingAreasPointsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WorkingAreasLayer layer)
            {
                if (newValue is INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += layer.OnAreasCollectionChanged;
                if (oldValue is INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= layer.OnAreasCollectionChanged;

                layer.DrawAreas();
            }
        }

        private void OnAreasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DrawAreas();
        }

        /// <summary>
        /// Content is cleared first, so a null or empty list leaves the layer blank.
        /// </summary>
        private void DrawAreas()
        {
            Content = null;
            if (WorkingAreasPoints != null && WorkingAreasPoints.Count() > 0)
            {
                // The first child covers the layer in layer units, while the area figures added
                // later are scaled from their point values.
                var geometryGroup = new GeometryGroup();
                // Add global
                geometryGroup.Children.Add(new RectangleGeometry(new Xamarin.Forms.Rectangle(0, 0, WidthRequest, HeightRequest)));

                var polygons = new List<Polygon>();
                WorkingAreasPoints.ForEach(area =>
                {
                    // An area with no or fewer than three points is skipped and not drawn.
                    if (area == null || area.Count() < 3)
                        return;

                    // Points are copied unscaled here; scaling happens only when the path figures
                    // are built.
                    var points = area.Select(p => new PolyBool.Point(p.X, p.Y)).ToArray();
                    var region = new Region(points);
                    polygons.Add(new Polygon(new[] { region }, false));
                });

                // Calc collisions
                var engine = new PolyBool.PolyBool(null);
                // Compares every ordered pair; a union with fewer than two regions means the two
                // outlines merged into one. Two disjoint areas give a two-region union and stay
                // separate.
                for (int i = 0; i < polygons.Count; i++)
                {
                    for (int j = 0; j < polygons.Count; j++)
                    {
                        if (i != j)
                        {
                            // Check if there are some collisions between the two polygons selected
                            var first = polygons[i];
                            var second = polygons[j];
                            var union = engine.Union(first, second);
                            // If they are definitively, we remove the two collided 
                            if (union.Regions.Length < 2)
                            {
                                // Removal is by reference, and the merged polygon is appended at
                                // the end of the list.
                                polygons.Remove(first);
                                polygons.Remove(second);
                                // And we add a union of them to the list
                                polygons.Add(new Polygon(union.Regions, false));
                                // Restarts the scan so the merged polygon is tested against all
                                // others. For areas A, B, C where only A and C overlap, the list
                                // becomes [B, AC] and is scanned again until a full pass merges
                                // nothing.
                                i = j = 0;
                                // We restart the loop in order to found overlapping with the new polygon
                            }
                        }
                    }
                }

                var visibleAreas = new PathGeometry();

                polygons.ForEach(polygon =>
                {
                    // Each polygon is expected to be a single outline after merging; a union that
                    // still has several regions makes drawing throw.
                    if (polygon.Regions.Length > 1)
                        throw new Exception("Failed merging overlapping areas");

                    var point = polygon.Regions[0].Points;
                    // A closed figure starts at the first point and joins the rest with straight
                    // segments. For example, (0.5, 0.25) with WidthRequest 800 and HeightRequest
                    // 600 becomes (400, 150).
                    var figure = new PathFigure()
                    {
                        IsClosed = true,
                        StartPoint = new Point(point.First().X * WidthRequest, point.First().Y * HeightRequest)
                    };

                    point.Skip(1).ForEach(p =>
                    {
                        figure.Segments.Add(new LineSegment(new Point(p.X * WidthRequest, p.Y * HeightRequest)));
                    });

                    visibleAreas.Figures.Add(figure);
                });

                geometryGroup.Children.Add(visibleAreas);

                // The setter is private and not bindable, so the change is raised by hand.
                PathData = geometryGroup;
                OnPropertyChanged(nameof(PathData));

                // White at 0.95 alpha with no visible stroke.
                var path = new Path
                {
                    Fill = new SolidColorBrush(Color.White.MultiplyAlpha(0.95)),
                    Data = PathData,
                    Stroke = Brush.Transparent,
                    StrokeThickness = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                Content = path;
            }
        }

        /// <summary>
        /// On iOS only, re-raises the translation change notifications after 10 ms; other platforms
        /// do nothing.
        /// </summary>
        private async Task NotifyTranslationWithDelay()
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Task.Delay(10);
                OnPropertyChanged(nameof(TranslationX));
                OnPropertyChanged(nameof(TranslationY));
            }
        }

        protected override bool InitSizeIfNeeded()
        {
            // Redraws only once the base reports that it set the size, because drawing reads
            // WidthRequest and HeightRequest.
            if (base.InitSizeIfNeeded())
            {
                DrawAreas();
                return true;
            }

            return false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The task is not awaited, so size allocation returns before the delayed notifications
            // are raised.
            NotifyTranslationWithDelay();
        }

        public override void OnSourceChanged()
        {
            base.OnSourceChanged();
            DrawAreas();
        }
    }
}
