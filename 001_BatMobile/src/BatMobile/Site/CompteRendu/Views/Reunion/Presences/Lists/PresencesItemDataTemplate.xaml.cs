/*
 * A DataTemplate whose layout is defined in its companion XAML, compiled at build time rather than
 * parsed at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PresencesItemDataTemplate : DataTemplate
    {
        public PresencesItemDataTemplate ()
        {
            // Loads the XAML-defined template content; without this call the template has no
            // layout.
            InitializeComponent ();
        }
    }
}
