/*
 * Code-behind for a Xamarin.Forms view whose layout comes entirely from compiled XAML, with no
 * logic here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteCustomizingSettingsView : ContentView
    {
        public MinuteCustomizingSettingsView()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
