/*
 * A Xamarin.Forms view built from its compiled XAML that exposes two bindable properties,
 * PastilleSize and AdvanceMode, for bindings to set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Stats.Avancement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvanceView : ContentView
    {
        #region -> Bindable properties

        /// <summary>
        /// Defaults to 28; with no validation or changed callback, any int, even zero or negative,
        /// is stored as given.
        /// </summary>
        public static readonly BindableProperty PastilleSizeProperty = BindableProperty.Create(
            nameof(PastilleSize),
            typeof(int),
            typeof(AdvanceView),
            defaultValue: 28);

        public int PastilleSize
        {
            get => (int)GetValue(PastilleSizeProperty);
            set => SetValue(PastilleSizeProperty, value);
        }

        /// <summary>
        /// Stays AdvanceMode.None until a binding or setter assigns another value.
        /// </summary>
        public static readonly BindableProperty AdvanceModeProperty = BindableProperty.Create(
            nameof(AdvanceMode),
            typeof(AdvanceMode),
            typeof(AdvanceView),
            defaultValue: AdvanceMode.None);

        public AdvanceMode AdvanceMode
        {
            get => (AdvanceMode)GetValue(AdvanceModeProperty);
            set => SetValue(AdvanceModeProperty, value);
        }

        #endregion

        public AdvanceView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
