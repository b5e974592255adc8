/*
 * A draggable view that stores a colour, a label text and a creation command with its parameter as
 * bindable properties, so XAML or a view model can bind to them. The shown members only store and
 * return these values.
 */
using BatMobile;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteElementCreationButton : DraggableView
    {
        /// <summary>
        /// Defaults to Transparent, so an unbound button draws no colour. TwoWay lets a change made
        /// on the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(MinuteElementCreationButton), Color.Transparent, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to an empty string rather than null, unless a binding sets null.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(MinuteElementCreationButton), string.Empty, BindingMode.TwoWay);
        /// <summary>
        /// Null by default, so any code that invokes it must handle a missing command.
        /// </summary>
        public static readonly BindableProperty CreateCommandProperty = BindableProperty.Create(nameof(CreateCommand), typeof(System.Windows.Input.ICommand), typeof(MinuteElementCreationButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty CreateCommandParameterProperty = BindableProperty.Create(nameof(CreateCommandParameter), typeof(object), typeof(MinuteElementCreationButton), null, BindingMode.TwoWay);

        /// <summary>
        /// Like the other three wrappers, this only forwards to GetValue and SetValue, so bindings
        /// and direct sets share one stored value.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public System.Windows.Input.ICommand CreateCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CreateCommandProperty); }
            set { SetValue(CreateCommandProperty, value); }
        }

        public object CreateCommandParameter
        {
            get { return GetValue(CreateCommandParameterProperty); }
            set { SetValue(CreateCommandParameterProperty, value); }
        }

        public MinuteElementCreationButton()
        {
            // Loads the paired XAML, which must happen before any element it declares is used.
            InitializeComponent();
        }
    }
}
