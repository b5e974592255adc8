/*
 * Defines a XAML-compiled tile view whose host supplies a command and a command parameter through
 * two bindable properties. Both values live in the Xamarin.Forms property system, default to null
 * and flow one way from binding source to view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Structure.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteGroupTileView
    {
        /// <summary>
        /// Registered under the OpenCommand name so XAML bindings can target it; OneWay means the
        /// view never writes a command back to its source.
        /// </summary>
        public static readonly BindableProperty OpenCommandProperty = BindableProperty.Create(
            propertyName: nameof(OpenCommand),
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(SiteGroupTileView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
         );

        public System.Windows.Input.ICommand OpenCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// Typed as object so any value can accompany the command.
        /// </summary>
        public static readonly BindableProperty OpenCommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(OpenCommandParameter),
            returnType: typeof(object),
            declaringType: typeof(SiteGroupTileView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
         );

        public object OpenCommandParameter
        {
            get { return GetValue(OpenCommandParameterProperty); }
            set { SetValue(OpenCommandParameterProperty, value); }
        }

        public SiteGroupTileView()
        {
            // Builds the child elements declared in the compiled XAML.
            InitializeComponent();
        }
    }
}
