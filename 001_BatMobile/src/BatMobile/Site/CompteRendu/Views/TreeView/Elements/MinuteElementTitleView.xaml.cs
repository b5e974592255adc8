/*
 * A compiled-XAML PancakeView that exposes one bindable boolean, IsInSelectionMode, which defaults
 * to false and binds two-way by default, so the view can push changes back to its source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteElementTitleView : Xamarin.Forms.PancakeView.PancakeView
    {
        /// <summary>
        /// Reads and writes go through the bindable property store, so bindings and code share one
        /// value.
        /// </summary>
        public bool IsInSelectionMode
        {
            get
            {
                return (bool)GetValue(IsInSelectionModeProperty);
            }
            set
            {
                SetValue(IsInSelectionModeProperty, value);
            }
        }

        /// <summary> Identifies the IsInSelectionMode bindable property. </summary>
        public static readonly global::Xamarin.Forms.BindableProperty IsInSelectionModeProperty = global::Xamarin.Forms.BindableProperty.Create("IsInSelectionMode", typeof(bool), typeof(MinuteElementTitleView), false, defaultBindingMode: global::Xamarin.Forms.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public MinuteElementTitleView()
        {
            // Loads the compiled XAML layout for this view.
            InitializeComponent();
        }
    }
}
