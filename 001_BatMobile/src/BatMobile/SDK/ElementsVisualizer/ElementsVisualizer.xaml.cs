/*
 * A Xamarin.Forms content view that exposes bindable settings (manager, scroll orientation,
 * template selectors, loader height) for its XAML markup, and tracks whether a scroll gradient
 * should show. The grid and tree scroll handlers each record whether their own view has scrolled
 * past 10 units, and DisplayScrollGradient picks one of those two flags by the manager's tree
 * mode. Scroll events and visibility changes of either view raise a change notification for
 * DisplayScrollGradient so that bindings read it again.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;

namespace BatMobile.SDK.ElementsVisualizer
{
    /// <summary>
    ///Custom control to display all elements in an elements visualizer manager
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementsVisualizer : ContentView
    {
        /// <summary>
        /// Called to demand the wanted height of the temporary loader when required
        /// </summary>
        public Func<object, double?> GetTemporaryLoaderHeight => firstObject => TemporaryLoaderHeight;

        /// <summary>
        /// Defaults to vertical scrolling and binds two-way by default, like every bindable
        /// property in this class.
        /// </summary>
        public static readonly BindableProperty TreeOrientationProperty = BindableProperty.Create(nameof(TreeOrientation), typeof(ScrollOrientation), typeof(ElementsVisualizer), ScrollOrientation.Vertical, BindingMode.TwoWay);

        /// <summary>
        /// enables setting up the TreeView's Orientation through the binding property to the manager
        /// </summary>
        public ScrollOrientation TreeOrientation
        {
            get => (ScrollOrientation)GetValue(TreeOrientationProperty);
            set => SetValue(TreeOrientationProperty, value);
        }

        public static readonly BindableProperty ManagerProperty = BindableProperty.Create(nameof(Manager), typeof(ElementsVisualizationManager), typeof(ElementsVisualizer), null, BindingMode.TwoWay);

        /// <summary>
        /// enables setting up the Manager
        /// </summary>
        public ElementsVisualizationManager Manager
        {
            get => (ElementsVisualizationManager)GetValue(ManagerProperty);
            set => SetValue(ManagerProperty, value);
        }

        public static readonly BindableProperty DataTemplateProperty = BindableProperty.Create(nameof(DataTemplate), typeof(DataTemplateSelector), typeof(ElementsVisualizer), null, BindingMode.TwoWay);

        /// <summary>
        /// enables setting up the DataTemplate of your choice
        /// </summary>
        public DataTemplateSelector DataTemplate
        {
            get => (DataTemplateSelector)GetValue(DataTemplateProperty);
            set => SetValue(DataTemplateProperty, value);
        }

        /// <summary>
        /// The default height is 20; GetTemporaryLoaderHeight ignores its argument and returns this
        /// value.
        /// </summary>
        public static readonly BindableProperty TemporaryLoaderHeightProperty = BindableProperty.Create(nameof(TemporaryLoaderHeight), typeof(double), typeof(ElementsVisualizer), 20d, BindingMode.TwoWay);

        /// <summary>
        /// enables setting up the temporary loader's height
        /// </summary>
        public double TemporaryLoaderHeight
        {
            get => (double)GetValue(TemporaryLoaderHeightProperty);
            set => SetValue(TemporaryLoaderHeightProperty, value);
        }

        public static readonly BindableProperty VisualizationTemplatesProperty = BindableProperty.Create(nameof(VisualizationTemplates), typeof(VisualizationTemplateSelector), typeof(ElementsVisualizer), null, BindingMode.TwoWay);

        /// <summary>
        ///  enables setting up the VisualizationTemplate
        /// </summary>
        public VisualizationTemplateSelector VisualizationTemplates
        {
            get => (VisualizationTemplateSelector)GetValue(VisualizationTemplatesProperty);
            set => SetValue(VisualizationTemplatesProperty, value);
        }

        /// <summary>
        /// Each view keeps its own flag, so switching between tree and grid mode shows the gradient
        /// state of the view now in use rather than the other one.
        /// </summary>
        private bool _displayTreeViewScrollGradient;

        private bool _displayGridScrollGradient;

        /// <summary>
        /// When Manager is null, the comparison with true is false, so the grid flag is used.
        /// </summary>
        public bool DisplayScrollGradient => Manager?.IsInTreeMode == true ? _displayTreeViewScrollGradient : _displayGridScrollGradient;

        public ElementsVisualizer()
        {
            InitializeComponent();
        }

        private void FlowListView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Strictly greater than 10: a ScrollY of 10 gives false and 10.5 gives true. The flag
            // is a plain field, so the explicit notification is what makes bindings pick up the
            // change.
            _displayGridScrollGradient = e.ScrollY > 10;
            OnPropertyChanged(nameof(DisplayScrollGradient));
        }

        private void TreeView_Scrolled(object sender, ScrolledEventArgs e)
        {
            _displayTreeViewScrollGradient = e.ScrollY > 10;
            OnPropertyChanged(nameof(DisplayScrollGradient));
        }

        private void treeView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A visibility change of either view can mean the mode switched, which changes which
            // flag DisplayScrollGradient reads even though neither flag changed.
            if (e.PropertyName == IsVisibleProperty.PropertyName)
                OnPropertyChanged(nameof(DisplayScrollGradient));
        }

        private void gridView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsVisibleProperty.PropertyName)
                OnPropertyChanged(nameof(DisplayScrollGradient));
        }
    }
}
