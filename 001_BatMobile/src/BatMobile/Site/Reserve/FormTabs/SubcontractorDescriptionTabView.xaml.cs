using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubcontractorDescriptionTabView : ContentView
    {
		public SubcontractorDescriptionTabView ()
		{
			// Builds the layout from compiled XAML; named elements stay null until then.
			InitializeComponent ();
		}
	}
}
