/*
 * A Xamarin.Forms PancakeView, built from compiled XAML, that exposes one bindable boolean,
 * IsInSelectionMode, which is false by default.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class MinutePpspspView : PancakeView
    {
        /// <summary>
        /// It is registered without a change callback, so setting it only stores the value, and
        /// anything that reacts must bind to it.
        /// </summary>
        public static readonly BindableProperty IsInSelectionModeProperty = BindableProperty.Create(
             propertyName: "IsInSelectionMode",
             returnType: typeof(bool),
             declaringType: typeof(MinutePpspspView),
             defaultValue: false,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: null);

        public bool IsInSelectionMode
        {
            get => (bool)GetValue(IsInSelectionModeProperty);
            set => SetValue(IsInSelectionModeProperty, value);
        }

        public MinutePpspspView()
        {
            // This loads the compiled XAML, so it must run before any element that the XAML
            // declares is used.
            InitializeComponent();
        }
    }
}
