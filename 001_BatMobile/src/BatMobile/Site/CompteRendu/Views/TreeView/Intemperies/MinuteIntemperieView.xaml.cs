/*
 * Code-behind for a XAML view that exposes a selection-mode flag as a bindable boolean, false by
 * default, that parent views can bind to.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteIntemperieView
    {
        /// <summary>
        /// With TwoWay as the default binding mode, changes made inside the view flow back to the
        /// bound source unless a binding sets another mode.
        /// </summary>
        public static readonly BindableProperty IsInSelectionModeProperty = BindableProperty.Create(nameof(IsInSelectionMode), typeof(bool), typeof(MinuteIntemperieView), false, BindingMode.TwoWay);

        public bool IsInSelectionMode
        {
            get => (bool)GetValue(IsInSelectionModeProperty);
            set => SetValue(IsInSelectionModeProperty, value);
        }

        public MinuteIntemperieView()
        {
            // Builds the compiled XAML layout, so this must run before any named element is used.
            InitializeComponent();
        }
    }
}
