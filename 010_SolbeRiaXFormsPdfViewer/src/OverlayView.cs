/*
 * Lays item markers and an optional shaded mask over a document view and keeps both aligned with
 * the page as it is panned, zoomed, resized and re-rendered. The view assigned to Content becomes
 * child 0, and its events drive the rest: position changes, move start and stop, and rendering all
 * call UpdateOverlayPosition. That method moves or rebuilds the mask path and recomputes each
 * marker's layout bounds from its document coordinates. Markers are built from ItemTemplate for
 * the IDocumentLocatable items in ItemsSource and follow its collection change notifications. The
 * mask is one Path kept at child index 1, below the markers. Taps on the document are turned back
 * into page-relative coordinates and handed to the tap commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// The ContentProperty attribute routes a child written inside this element in XAML to Content,
    /// which must be a View implementing IDocumentView.
    /// </summary>
    [ContentProperty("Content")]
    public class OverlayView : AbsoluteLayout
    {
        /// <summary>
        /// Size recorded at the end of the last OnSizeAllocated. It stays zero until the first
        /// allocation, which lets that method tell the first layout apart from a later resize.
        /// </summary>
        private double _width;
        private double _height;

        /// <summary>
        /// Holds the same object as _documentView, typed as a View; the Content setter always
        /// assigns both together.
        /// </summary>
        private View _content;
        private IDocumentView _documentView;

        /// <summary>
        /// True once DrawMask has built the mask for the current size, source and areas. Resizes,
        /// re-renders, area changes and loss of the source clear it, so the next UpdateMaskPosition
        /// rebuilds the path.
        /// </summary>
        protected bool _rendered = false;
        /// <summary>
        /// Whether the concrete DocumentView currently has a Source, set in
        /// OnDocumentSourceChanged; mask-area changes are ignored while it is false.
        /// </summary>
        protected bool _hasSource = false;

        /// <summary>
        /// A new template rebuilds every marker through Populate.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(OverlayView), null, BindingMode.OneWay, null, ItemTemplateHasChanged);
        /// <summary>
        /// A new source moves the collection-change subscription from the old collection to the new
        /// one and then rebuilds the markers.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable<object>), typeof(OverlayView), null, BindingMode.OneWay, null, ItemSourceHasChanged);
        /// <summary>
        /// Taps are forwarded to InputModeTapEventCommand only in OverlayMode.Input; the default,
        /// Browse, ignores them.
        /// </summary>
        public static readonly BindableProperty OverlayModeProperty = BindableProperty.Create("OverlayMode", typeof(OverlayMode), typeof(OverlayView), OverlayMode.Browse);
        public static readonly BindableProperty InputModeTapEventCommandProperty = BindableProperty.Create("InputModeTapEventCommand", typeof(Command<Point>), typeof(OverlayView));
        /// <summary>
        /// While true, UpdateOverlayPosition skips marker placement; switching it back to false
        /// repositions at once.
        /// </summary>
        public static readonly BindableProperty DisablePositionUpdateProperty = BindableProperty.Create("DisablePositionUpdate", typeof(bool), typeof(OverlayView), false, BindingMode.OneWay, null, DisablePositionUpdateHasChanged);
        /// <summary>
        /// When false, markers are hidden for the duration of a move and shown again once it stops.
        /// </summary>
        public static readonly BindableProperty DisplayOnMoveProperty = BindableProperty.Create("DisplayOnMove", typeof(bool), typeof(OverlayView), true);
        public static readonly BindableProperty DisplayOnZoomProperty = BindableProperty.Create("DisplayOnZoom", typeof(bool), typeof(OverlayView), true);
        public static readonly BindableProperty LongTapCommandProperty = BindableProperty.Create("LongTapCommand", typeof(Command<Point>), typeof(OverlayView));

        /// <summary>
        /// Each inner sequence is one polygon in page-relative coordinates, which DrawMask
        /// multiplies by the unzoomed page size. Sequences with fewer than three points are
        /// skipped, and an observable outer collection is watched for changes.
        /// </summary>
        public static readonly BindableProperty MaskAreasProperty = BindableProperty.Create("MaskAreas", typeof(IEnumerable<IEnumerable<Point>>), typeof(OverlayView), default(IEnumerable<IEnumerable<Point>>), propertyChanged: OnMaskAreasChanged);

        /// <summary>
        /// Defaults to white at 90 percent opacity, so the page stays faintly visible under the
        /// mask.
        /// </summary>
        public static readonly BindableProperty MaskColorProperty = BindableProperty.Create("MaskColor", typeof(Color), typeof(OverlayView), Color.White.MultiplyAlpha(0.9));

        public IEnumerable<IEnumerable<Point>> MaskAreas
        {
            get { return (IEnumerable<IEnumerable<Point>>)GetValue(MaskAreasProperty); }
            set { SetValue(MaskAreasProperty, value); }
        }

        public Color MaskColor
        {
            get { return (Color)GetValue(MaskColorProperty); }
            set { SetValue(MaskColorProperty, value); }
        }

        public bool DisablePositionUpdate
        {
            get { return (bool)GetValue(DisablePositionUpdateProperty); }
            set { SetValue(DisablePositionUpdateProperty, value); }
        }

        public bool HasMask
        {
            // True for any non-empty MaskAreas, even when no area has three points, in which case
            // DrawMask adds no path.
            get { return MaskAreas != null && MaskAreas.Any(); }
        }

        public View Content
        {
            get
            {
                return _content;
            }
            // A value that is not an IDocumentView, including null, throws. Otherwise the old and
            // new views go to OnDocumentChanged, which rebuilds all children around the new one.
            set
            {
                if (value is IDocumentView)
                {
                    var old = _documentView;
                    _documentView = value as IDocumentView;
                    _content = value;
                    OnDocumentChanged(old, _documentView);
                }
                else
                {
                    throw new InvalidCastException("The OverlayedDocumentView Content must be a View implementing the IDocumentView interface.");
                }
            }
        }

        public IDocumentView DocumentView
        {
            get
            {
                return _documentView;
            }
        }

        public bool DisplayOnMove
        {
            get { return (bool)GetValue(DisplayOnMoveProperty); }
            set { SetValue(DisplayOnMoveProperty, value); }
        }

        public bool DisplayOnZoom
        {
            // Reads false whenever DisplayOnMove is false, so turning off display during moves
            // also turns it off during zooms.
            get { return (bool)GetValue(DisplayOnZoomProperty) && DisplayOnMove; }
            set { SetValue(DisplayOnZoomProperty, value); }
        }

        /// <summary>
        /// Set and cleared by the document's MoveStarted and MoveStopped events.
        /// </summary>
        public bool Moving { get; private set; }

        /// <summary>
        /// Set and cleared by ZoomStarted and ZoomStopped; unlike moves, these events do not
        /// trigger a position update themselves.
        /// </summary>
        public bool Zooming { get; private set; }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public OverlayMode OverlayMode
        {
            get { return (OverlayMode)GetValue(OverlayModeProperty); }
            set { SetValue(OverlayModeProperty, value); }
        }

        public Command<Point> InputModeTapEventCommand
        {
            get { return (Command<Point>)GetValue(InputModeTapEventCommandProperty); }
            set { SetValue(InputModeTapEventCommandProperty, value); }
        }

        public Command<Point> LongTapCommand
        {
            get { return (Command<Point>)GetValue(LongTapCommandProperty); }
            set { SetValue(LongTapCommandProperty, value); }
        }

        /// <summary>
        /// True until the hide-during-gesture pass in UpdateOverlayPosition has run once. That pass
        /// therefore hides items a single time per gesture instead of on every position event, and
        /// the flag is set again on the next normal update.
        /// </summary>
        bool needVisibleUpdate = true;

        public OverlayView() : base()
        {
            // Markers stay in place while partly outside the overlay (see
            // UpdateSingleItemPosition), so clipping keeps them from drawing past its edges.
            IsClippedToBounds = true;
        }

        /// <summary>
        /// Moves the change subscription from the old areas collection to the new one, then runs
        /// the change handler with a Reset so the mask is rebuilt for the new areas.
        /// </summary>
        private static void OnMaskAreasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as OverlayView;
            if (instance != null)
            {
                var newObservableCollection = newValue as INotifyCollectionChanged;
                if (newObservableCollection != null)
                {
                    newObservableCollection.CollectionChanged += instance.OnAreasCollectionChanged;
                }
                var oldObservableCollection = oldValue as INotifyCollectionChanged;
                if (oldObservableCollection != null)
                {
                    oldObservableCollection.CollectionChanged -= instance.OnAreasCollectionChanged;
                }
                instance.OnAreasCollectionChanged(instance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Only the switch to false acts: it catches up on the placement skipped while updates were
        /// disabled.
        /// </summary>
        static void DisablePositionUpdateHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var overlay = bindable as OverlayView;
            if (overlay != null && !(bool)newValue)
            {
                overlay.UpdateOverlayPosition();
            }
        }

        static void ItemTemplateHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var overlay = bindable as OverlayView;
            if (overlay != null)
            {
                overlay.Populate();
            }
        }

        /// <summary>
        /// Non-observable sources are still displayed but are read only here and on later Populate
        /// calls.
        /// </summary>
        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var overlay = bindable as OverlayView;
            if (overlay != null)
            {
                if (oldValue != null)
                {
                    var old = oldValue as INotifyCollectionChanged;
                    if (old != null)
                        old.CollectionChanged -= overlay.OnOverlayCollectionChanged;
                }

                if (newValue != null)
                {
                    var newC = newValue as INotifyCollectionChanged;

                    if (newC != null)
                        newC.CollectionChanged += overlay.OnOverlayCollectionChanged;
                }

                // If the new source is null, Populate returns early and the markers already shown
                // remain.
                overlay.Populate();
            }
        }

        /// <summary>
        /// Before a source is loaded there is no page size to draw against, so changes are dropped.
        /// OnDocumentSourceChanged draws the mask once a source arrives.
        /// </summary>
        private void OnAreasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_hasSource)
            {
                _rendered = false;
                UpdateMaskPosition();
            }
        }

        /// <summary>
        /// TransformReversePosition maps view pixels to page-relative coordinates. Only points
        /// inside the page, 0 to 1 on both axes, reach the command; for example, a tap beside the
        /// page giving x = 1.2 is ignored.
        /// </summary>
        private void OnPdfSingleTapped(Point point)
        {
            if (_documentView != null)
            {
                double x, y;
                _documentView.TransformReversePosition(point.X, point.Y, out x, out y);
                if (x >= 0 && x <= 1 && y >= 0 && y <= 1)
                {
                    InputModeTapEventCommand?.Execute(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Same page-relative conversion and 0 to 1 bounds check as single taps, but long taps are
        /// forwarded in every OverlayMode.
        /// </summary>
        private void OnPdfLongTapped(Point point)
        {
            if (_documentView != null)
            {
                double x, y;
                _documentView.TransformReversePosition(point.X, point.Y, out x, out y);
                if (x >= 0 && x <= 1 && y >= 0 && y <= 1)
                {
                    LongTapCommand?.Execute(new Point(x, y));
                }
            }
        }

        void Populate()
        {
            // Nothing is built until the document, source and template are all present.
            if (_documentView == null || ItemsSource == null || ItemTemplate == null)
                return;
            // Child 0 is always the document view, added first in OnDocumentChanged, and the mask
            // path, when drawn, is child 1 below every marker, so the markers are removed from the
            // end and the document and the mask stay.
            while (Children.Count > 1 && !(Children[Children.Count - 1] is Path))
                Children.RemoveAt(Children.Count - 1);
            // Items that are not IDocumentLocatable are skipped. New markers get no layout bounds
            // here; they are placed on the next UpdateOverlayPosition.
            AddItems(ItemsSource.OfType<IDocumentLocatable>());
        }

        /// <summary>
        /// The returned list can contain null for a template whose ViewCell has no View. Such a
        /// view was not added as a child, so callers must skip it.
        /// </summary>
        private IEnumerable<View> AddItems(IEnumerable<IDocumentLocatable> items)
        {
            var views = new List<View>();
            foreach (var item in items)
            {
                views.Add(AddItem(item));
            }
            return views;
        }

        private View AddItem(IDocumentLocatable item)
        {
            var view = InstantiateTemplate(item);
            if (view != null)
            {
                // TwoWay lets UpdateOverlayPosition hide markers through the items' IsVisible and
                // show them through the views, with both staying in step.
                view.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.TwoWay));
                // InputTransparent is the opposite of IsVisible, so a marker takes touches exactly
                // when it is shown; UpdateSingleItemPosition also sets it directly.
                view.SetBinding(VisualElement.InputTransparentProperty, new Binding("IsVisible", BindingMode.OneWay, new InverseBooleanConverter()));
                Children.Add(view);
            }
            return view;
        }

        private void OnDocumentChanged(IDocumentView oldDoc, IDocumentView newDoc)
        {
            // Clearing removes the old document view, every marker and the mask. Populate then
            // recreates the markers; the mask returns on the next UpdateMaskPosition that finds
            // _rendered false.
            Children.Clear();
            if (oldDoc != null)
            {
                oldDoc.PositionsChanged -= OnPositionChanged;
                oldDoc.ZoomStarted -= OnZoomStart;
                oldDoc.ZoomStopped -= OnZoomStop;
                oldDoc.MoveStarted -= OnMoveStart;
                oldDoc.MoveStopped -= OnMoveStop;
                oldDoc.DocumentRendered -= OnDocumentRendered;
                oldDoc.SingleTapped -= OnDocumentTapped;
                oldDoc.LongTapped -= OnDocumentLongTapped;
                oldDoc.DocumentSourceChanged -= OnDocumentSourceChanged;
            }
            if (newDoc != null)
            {
                newDoc.PositionsChanged += OnPositionChanged;
                newDoc.ZoomStarted += OnZoomStart;
                newDoc.ZoomStopped += OnZoomStop;
                newDoc.MoveStarted += OnMoveStart;
                newDoc.MoveStopped += OnMoveStop;
                newDoc.DocumentRendered += OnDocumentRendered;
                newDoc.SingleTapped += OnDocumentTapped;
                newDoc.LongTapped += OnDocumentLongTapped;
                newDoc.DocumentSourceChanged += OnDocumentSourceChanged;

                // Proportional bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All make the document
                // fill the overlay at any size.
                Children.Add((View)newDoc, new Xamarin.Forms.Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }
            Populate();
        }

        private void OnDocumentSourceChanged(object sender, EventArgs e)
        {
            // Only the concrete DocumentView exposes Source, so other IDocumentView
            // implementations never update _hasSource or the mask here.
            var docView = DocumentView as DocumentView;
            if (docView != null)
            {
                _hasSource = (docView?.Source != null);
                if (_hasSource)
                {
                    UpdateMaskPosition();
                }
                else
                {
                    ClearMask();
                    _rendered = false;
                }
            }
        }

        /// <summary>
        /// Accepts a template whose root is a View or a ViewCell, using the cell's View; any other
        /// content throws. The item becomes the view's BindingContext, which is how markers are
        /// later matched back to items.
        /// </summary>
        private View InstantiateTemplate(object bindingContext)
        {
            var content = ItemTemplate.CreateContent();
            if (!(content is View) && !(content is ViewCell))
            {
                throw new Exception("Invalid visual object content");
            }
            var view = content is View ? (content as View) : ((ViewCell)content).View;
            if (view != null)
            {
                view.BindingContext = bindingContext;
            }
            return view;
        }

        private void OnOverlayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (_documentView == null || ItemsSource == null || ItemTemplate == null)
                return;

            // A Reset carries no item lists, so all markers are rebuilt.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Populate();
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove ||
                e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.OldItems != null)
                {
                    var removeList = new List<int>();

                    // BindingContext is compared with ==, which for object is reference equality,
                    // so only the very instances in OldItems are matched.
                    foreach (var item in e.OldItems)
                    {
                        int childIndex = 0;
                        foreach (var child in Children)
                        {
                            if (child.BindingContext == item)
                            {
                                removeList.Add(childIndex);
                            }
                            childIndex++;
                        }
                    }

                    // Removing from the highest index down keeps the remaining collected indexes
                    // valid; for example, removing 3 before 5 would shift the marker at 5 down to
                    // 4.
                    foreach (var removeIndex in removeList.OrderByDescending(index => index))
                    {
                        Children.RemoveAt(removeIndex);
                    }
                }
            }


            // NewItems is set for Add and also for Replace, so a replaced item gets its old marker
            // removed above and a new one added here.
            if (e.NewItems != null && _documentView != null)
            {
                // Layout is suspended while every new marker gets its bounds, then run once for
                // all of them.
                DisableLayout = true;
                var childs = AddItems(e.NewItems.OfType<IDocumentLocatable>());
                foreach (var child in childs)
                {
                    if (child != null)
                    {
                        UpdateSingleItemPosition(child);
                    }
                }
                DisableLayout = false;
                UpdateChildrenLayout();
            }
        }

        /// <summary>
        /// Centers the marker on its document point. It returns true when the marker should be
        /// shown and false when it was hidden for lying wholly off the overlay; a BindingContext
        /// that is not IDocumentLocatable is left unmoved and counts as shown.
        /// </summary>
        private bool UpdateSingleItemPosition(View child)
        {
            if (DocumentView == null)
            {
                return false;
            }

            double x, y;
            var overlayItem = child.BindingContext as IDocumentLocatable;
            if (overlayItem != null)
            {
                DocumentView.TransformPosition(overlayItem.DocumentX, overlayItem.DocumentY, out x, out y);

                // Measuring with -1 on both axes asks for the view's unconstrained size.
                var measurement = child.Measure(-1, -1);
                double offsetXinPixelCoordsystem = -measurement.Request.Width / 2;
                double offsetYinPixelCoordsystem = -measurement.Request.Height / 2;

                // The offsets are minus half the marker size, so a marker is kept while any part
                // overlaps the overlay. For a 20-wide marker on a 300-wide overlay, x must lie in
                // (-10, 310).
                if (x > offsetXinPixelCoordsystem && x < Width - offsetXinPixelCoordsystem && y >= offsetYinPixelCoordsystem && y < Height - offsetYinPixelCoordsystem)
                {
                    child.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Xamarin.Forms.Rectangle(x - measurement.Request.Width / 2, y - measurement.Request.Height / 2, measurement.Request.Width, measurement.Request.Height));
                    child.InputTransparent = false;
                    return true;
                }
                else
                {
                    child.IsVisible = false;
                    child.InputTransparent = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stopping a move updates positions, which is when markers hidden for DisplayOnMove come
        /// back.
        /// </summary>
        private void OnMoveStop(object sender, EventArgs e)
        {
            Moving = false;
            OnPositionChanged(sender, e);
        }

        private void OnMoveStart(object sender, EventArgs e)
        {
            Moving = true;
            OnPositionChanged(sender, e);
        }

        private void OnZoomStop(object sender, EventArgs e)
        {
            Zooming = false;
        }

        private void OnZoomStart(object sender, EventArgs e)
        {
            Zooming = true;
        }

        /// <summary>
        /// UpdateOverlayPosition runs on every event; the extra layout pass is skipped only while a
        /// hidden-during-gesture state applies.
        /// </summary>
        private void OnPositionChanged(object sender, EventArgs e)
        {
            UpdateOverlayPosition();
            if (DisplayOnMove || !Moving)
            {
                if (DisplayOnZoom || !Zooming)
                {
                    UpdateChildrenLayout();
                }
            }
        }

        /// <summary>
        /// The mask is drawn at the unzoomed page size, so scaling it by ZoomScale about its
        /// top-left corner (anchor 0, 0) and shifting it by minus the reference point lines it up
        /// with the page. For example, zoom 2 with the reference point at (300, 100) scales the
        /// path by 2 and moves it to (-300, -100).
        /// </summary>
        private void UpdateMaskPosition()
        {
            if (!_rendered)
            {
                DrawMask();
            }
            if (HasMask)
            {
                var docView = DocumentView as DocumentView;
                if (docView != null)
                {
                    // DrawMask adds at most one Path and ClearMask removes all of them, so the
                    // first Path found is the mask.
                    var maskPath = Children.OfType<Path>().FirstOrDefault();
                    if (maskPath !=null)
                    {
                        maskPath.Scale = docView.ZoomScale;
                        maskPath.TranslationX = -docView.CurrentReferencePoint.X;
                        maskPath.TranslationY = -docView.CurrentReferencePoint.Y;
                    }
                }
            }
        }

        private void ClearMask()
        {
            // The Path children are copied to a list first because Children cannot change while it
            // is being enumerated.
            Children.OfType<Path>().ToList().ForEach(path => Children.Remove(path));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            var old_width = Width;
            var old_height = Height;
            base.OnSizeAllocated(width, height);
            // Repositions right away only when the overlay's size has actually changed.
            if (old_width != Width || old_height != Height)
            {
                UpdateOverlayPosition();
            }
            // A resize after the first allocation marks the mask stale. This happens after the
            // position update above, so the rebuilt mask appears on the next update.
            if (_width != 0)
            {
                if (_width != Width || _height != Height)
                {
                    _rendered = false;
                }
            }
            _width = Width;
            _height = Height;
        }

        protected void OnDocumentRendered(object sender, EventArgs args)
        {
            // A new render can change the page size, so the mask is marked stale and the following
            // position update rebuilds it.
            _rendered = false;
            UpdateOverlayPosition();
            UpdateChildrenLayout();
        }

        protected void DrawMask()
        {
            // Any previous mask is removed first so at most one Path exists, and it is rebuilt
            // from the current areas, color and page size.
            ClearMask();
            if (HasMask)
            {
                var docView = DocumentView as DocumentView;
                if (docView != null)
                {
                    List<PolyBool.Polygon> polygons = new List<PolyBool.Polygon>();

                    MaskAreas.ForEach(area =>
                    {
                        if (area.Count() >= 3)
                        {
                            PolyBool.Region region = new PolyBool.Region(area.Select(p => new PolyBool.Point(p.X, p.Y)).ToArray());
                            polygons.Add(new PolyBool.Polygon(new PolyBool.Region[] { region }));
                        }
                    });

                    if (polygons.Any())
                    {
                        var path = new Path
                        {
                            Fill = new SolidColorBrush(MaskColor),
                            InputTransparent = true,
                            Stroke = Brush.Transparent,
                            StrokeThickness = 0,
                            AnchorX = 0,
                            AnchorY = 0
                        };
                        // The visual state is computed before CurrentPDFSize and ZoomScale are
                        // read. Dividing by ZoomScale gives the unzoomed size; for example, a
                        // 2000-pixel-wide page at zoom 2 gives docWidth 1000.
                        docView.ComputePdfVisualState();
                        var docWidth = docView.CurrentPDFSize.Width / docView.ZoomScale;
                        var docHeight = docView.CurrentPDFSize.Height / docView.ZoomScale;
            
                        var maskingArea = new GeometryGroup();
                        // The page rectangle and the area figures share one GeometryGroup. With
                        // its default even-odd fill rule, each area inside the rectangle is left
                        // unfilled, so the page shows through. Overlapping areas would be filled
                        // again where they overlap, which is why they are merged first.
                        maskingArea.Children.Add(new RectangleGeometry(new Xamarin.Forms.Rectangle(0, 0, docWidth, docHeight)));

                        // Compute union of all areas
                        PolyBool.PolyBool poly = new PolyBool.PolyBool();
                        // Each time a pair merges into a single region, both are replaced by the
                        // union and the scan restarts. For example, with areas A, B and C where
                        // only A and C overlap, the list becomes B and AC, and the scan ends when
                        // no pair merges. Each merge shortens the list by one, so the loop ends.
                        for (int outer = 0; outer < polygons.Count; outer++)
                        {
                            for (int inner = 0; inner < polygons.Count; inner++)
                            {
                                if (outer != inner)
                                {
                                    var op1 = polygons[outer];
                                    var op2 = polygons[inner];
                                    var union = poly.Union(op1, op2);
                                    if (union.Regions.Length < 2)
                                    {
                                        polygons.Remove(op1);
                                        polygons.Remove(op2);
                                        polygons.Add(new PolyBool.Polygon(union.Regions));
                                        outer = 0;
                                        inner = 0;
                                    }
                                }
                            }
                        }
                        // Draw
                        var visibleAreas = new PathGeometry();
                        polygons.ForEach(polygon =>
                        {
                            try
                            {
                                // A polygon with more than one region is logged and left out
                                // rather than drawn.
                                if (polygon.Regions.Length > 1)
                                {
                                    throw new Exception("Failed merging overlapping areas");
                                }
                                // Points are page fractions scaled to the unzoomed page; for
                                // example, (0.5, 0.25) on a 1000 by 1400 page becomes (500, 350).
                                var area = polygon.Regions[0].Points;
                                var figure = new PathFigure
                                {
                                    IsClosed = true,
                                    StartPoint = new Xamarin.Forms.Point(area.First().X * docWidth, area.First().Y * docHeight)
                                };
                                area.Skip(1).ForEach(p =>
                                {
                                    figure.Segments.Add(new LineSegment(new Xamarin.Forms.Point(p.X * docWidth, p.Y * docHeight)));
                                });
                                visibleAreas.Figures.Add(figure);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message);
                            }

                        });

                        maskingArea.Children.Add(visibleAreas);
                        path.Data = maskingArea;
                        // Index 1 puts the mask just above the document view and below every
                        // marker, the order Populate relies on when it removes markers from the
                        // end.
                        Children.Insert(1, path);

                    }
                    // The mask counts as drawn even when no area had three points, so it is not
                    // retried until something marks it stale again.
                    _rendered = true;
                }
            }
        }

        protected void OnDocumentTapped(object sender, PointEventArgs e)
        {
            // Single taps are forwarded only in Input mode; in any other mode they are ignored
            // here.
            if (OverlayMode == OverlayMode.Input)
            {
                OnPdfSingleTapped(e.Point);
            }
        }

        protected void OnDocumentLongTapped(object sender, PointEventArgs e)
        {
            OnPdfLongTapped(e.Point);
        }

        public void UpdateOverlayPosition()
        {
            // With no child beyond the document view there is nothing to move, and the mask update
            // below is skipped as well.
            if (Children.Count <= 1)
            {
                return;
            }
            DisableLayout = true;
            var children2show = new List<View>();
            var children = new List<View>();

            UpdateMaskPosition();

            // && binds tighter than ||, so markers are hidden while moving with DisplayOnMove
            // false or while zooming with DisplayOnZoom false.
            if (!DisplayOnMove && Moving || !DisplayOnZoom && Zooming)
            {
                if (needVisibleUpdate) // In that case we just set IsVisible=false
                {
                    // Markers are hidden through their items; the TwoWay binding passes the change
                    // on to the views.
                    foreach (var item in ItemsSource ?? Enumerable.Empty<object>())
                    {
                        var overlayItem = item as IDocumentLocatable;
                        if (overlayItem != null && overlayItem.IsVisible)
                        {
                            overlayItem.IsVisible = false;
                        }
                    }
                    needVisibleUpdate = false;
                    UpdateChildrenLayout();
                }
            }
            else
            {
                // children = all children excluding first one and maskview one
                children = Children.Skip(1).Where(child => !(child is Path)).ToList();
                // Re-arms the hide pass for the next move or zoom.
                needVisibleUpdate = true;

                // We update the position first so the overlay item will be displayed and updated at the same time
                if (!DisablePositionUpdate)
                {
                    foreach (var child in children)
                    {
                        if (UpdateSingleItemPosition(child))
                        {
                            children2show.Add(child);
                        }
                    }
                    UpdateChildrenLayout();
                }
            }
            DisableLayout = false;
            // Markers are shown only after layout is re-enabled and their bounds are set, so none
            // appears at a stale position; the TwoWay binding writes true back to each item.
            foreach (var child in children2show)
            {
                child.IsVisible = true;
            }


        }

        /// <summary>
        /// Negates in both directions, making InputTransparent the opposite of an item's IsVisible;
        /// a value that is not a bool makes the cast throw.
        /// </summary>
        private class InverseBooleanConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(bool)value;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(bool)value;
        }
    }
}
