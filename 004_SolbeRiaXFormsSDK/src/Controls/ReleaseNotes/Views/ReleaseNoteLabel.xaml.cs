/*
 * A Xamarin.Forms view that builds its content from compiled XAML and exposes a bindable font
 * size, defaulting to 14, that flows one way from a binding source into the view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseNoteLabel : ContentView
    {
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ReleaseNoteLabel), 14.0,
                BindingMode.OneWay);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public ReleaseNoteLabel()
        {
            // Builds the XAML-defined child elements, so the content exists only after this call.
            InitializeComponent();
        }
    }
}
