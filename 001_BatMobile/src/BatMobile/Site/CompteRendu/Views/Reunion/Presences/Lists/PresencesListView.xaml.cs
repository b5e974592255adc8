/*
 * Code-behind for the presences list view; its constructor only loads the compiled XAML.
 */
using BatMobile.SDK;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PresencesListView : ContentView {
        public PresencesListView () {
            InitializeComponent ();
        }
    }
}
