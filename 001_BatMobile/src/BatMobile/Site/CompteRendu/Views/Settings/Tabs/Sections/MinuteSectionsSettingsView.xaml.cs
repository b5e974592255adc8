/*
 * Defines a Xamarin.Forms content view that is compiled from XAML, with a constructor that only
 * loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Sections
{

    /// <summary>
    /// MinuteSectionsSettingsView View
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteSectionsSettingsView : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the view's controls from the compiled XAML, so without this
        /// call the view stays empty.
        /// </summary>
        public MinuteSectionsSettingsView() => InitializeComponent();
    }
}
