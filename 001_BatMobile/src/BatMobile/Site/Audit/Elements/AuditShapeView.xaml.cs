/*
 * Draws an audit marker. The view asks its AuditShape for a shape template sized by DesiredWidth
 * and ShapeMargin, binds that shape's fill, stroke and stroke thickness to the view's own
 * properties, and makes it the Content. A change to AuditShape, DesiredWidth, ShapeMargin or
 * IsSelected rebuilds the whole shape through OnVisualValueChanged. A change to ShapeBackground,
 * ShapeStroke or ShapeStrokeThickness does not rebuild anything, because the bindings made at
 * build time carry those values to the shape already shown.
 */
using BatMobile.FormTemplates.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditShapeView : ContentView
    {
        #region Bindable Properties
        /// <summary>
        /// Defaults to null; any change, including one back to null, rebuilds the shape through
        /// OnVisualValueChanged.
        /// </summary>
        public static readonly BindableProperty AuditShapeProperty =
           BindableProperty.Create(
               nameof(AuditShape),
               typeof(AuditShape),
               typeof(AuditShapeView),
               null,
               BindingMode.TwoWay,
               null,
               OnVisualValueChanged);
        /// <summary>
        /// Has no changed callback: the Fill binding made in InitShapeView pushes each new brush to
        /// the current shape.
        /// </summary>
        public static readonly BindableProperty ShapeBackgroundProperty =
            BindableProperty.Create(
            nameof(ShapeBackground),
            typeof(Brush),
            typeof(AuditShapeView),
            Brush.Black,
            BindingMode.TwoWay);

        /// <summary>
        /// The default of 26.0 is passed with ShapeMargin to GetMainShapeTemplate; a new width
        /// means a new shape, since the size is fixed when the template is built.
        /// </summary>
        public static readonly BindableProperty DesiredWidthProperty =
            BindableProperty.Create(
            nameof(DesiredWidth),
            typeof(double),
            typeof(AuditShapeView),
            26.0,
            BindingMode.TwoWay,
            null,
            OnVisualValueChanged,
            null);

        /// <summary>
        /// InitShapeView never reads IsSelected, so a change only rebuilds the shape from the
        /// current AuditShape, width and margin.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(
            nameof(IsSelected),
            typeof(bool),
            typeof(AuditShapeView),
            false,
            BindingMode.TwoWay,
            null,
            OnVisualValueChanged);
        public static readonly BindableProperty ShapeStrokeProperty =
            BindableProperty.Create(
            nameof(ShapeStroke),
            typeof(Brush),
            typeof(AuditShapeView),
            Brush.Transparent,
            BindingMode.TwoWay);

        /// <summary>
        /// With the default of 0.0 and the transparent default stroke, the shape shows no outline
        /// until one of these is set.
        /// </summary>
        public static readonly BindableProperty ShapeStrokeThicknessProperty =
           BindableProperty.Create(
           nameof(ShapeStrokeThickness),
           typeof(double),
           typeof(AuditShapeView),
           0.0,
           BindingMode.TwoWay);
        /// <summary>
        /// Like DesiredWidth, the margin is fixed into the template when it is built, so a change
        /// rebuilds the shape.
        /// </summary>
        public static readonly BindableProperty ShapeMarginProperty =
           BindableProperty.Create(
           nameof(ShapeMargin),
           typeof(double),
           typeof(AuditShapeView),
           0.0,
           BindingMode.TwoWay,
           null,
           OnVisualValueChanged);
        #endregion

        #region Properties
        public double ShapeMargin
        {
            get
            {
                return (double)GetValue(ShapeMarginProperty);
            }
            set
            {
                SetValue(ShapeMarginProperty, value);
            }
        }
        public double ShapeStrokeThickness
        {
            get { return (double)GetValue(ShapeStrokeThicknessProperty); }
            set { SetValue(ShapeStrokeThicknessProperty, value); }
        }
        public Brush ShapeStroke { get { return (Brush)GetValue(ShapeStrokeProperty); } set { SetValue(ShapeStrokeProperty, value); } }
        public double DesiredWidth
        {
            get { return (double)GetValue(DesiredWidthProperty); }
            set { SetValue(DesiredWidthProperty, value); }
        }
        public AuditShape AuditShape
        {
            get
            {
                return (AuditShape)(GetValue(AuditShapeProperty));
            }
            set
            {
                SetValue(AuditShapeProperty, value);
            }
        }
        public Brush ShapeBackground
        {
            get => (Brush)GetValue(ShapeBackgroundProperty);
            set => SetValue(ShapeBackgroundProperty, value);
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        #endregion
        #region Constructeur
        /// <summary>
        /// Changed callbacks do not fire for default values, so this explicit call builds the first
        /// shape; it runs after InitializeComponent so the shape replaces any content the XAML set.
        /// </summary>
        public AuditShapeView()
        {
            InitializeComponent();
            InitShapeView();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Must be static because the property registrations refer to it; the as-cast leaves any
        /// other bindable type untouched.
        /// </summary>
        private static void OnVisualValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var shapeView = bindable as AuditShapeView;
            shapeView?.InitShapeView();
        }

        /// <summary>
        /// Each call builds a new shape with new bindings instead of updating the old one; source:
        /// this binds to the view itself rather than its BindingContext, so the brushes follow the
        /// view's properties whatever context the view is given.
        /// </summary>
        private void InitShapeView()
        {
            var shape = AuditShape.GetMainShapeTemplate(DesiredWidth, ShapeMargin);

            shape.SetBinding(Xamarin.Forms.Shapes.Shape.FillProperty, new Binding(nameof(ShapeBackground), source: this));
            shape.SetBinding(Xamarin.Forms.Shapes.Shape.StrokeProperty, new Binding(nameof(ShapeStroke), source: this));
            shape.SetBinding(Xamarin.Forms.Shapes.Shape.StrokeThicknessProperty, new Binding(nameof(ShapeStrokeThickness), source: this));
            this.Content = shape;
        }
        #endregion
    }
}
