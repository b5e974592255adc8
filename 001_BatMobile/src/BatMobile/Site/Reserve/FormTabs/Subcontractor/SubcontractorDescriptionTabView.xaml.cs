using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubcontractorDescriptionTabView : ContentView
    {
        /// <summary>
        /// Loads the layout declared in the paired XAML file, compiled at build time.
        /// </summary>
        public SubcontractorDescriptionTabView()
        {
            InitializeComponent();
        }
    }
}
