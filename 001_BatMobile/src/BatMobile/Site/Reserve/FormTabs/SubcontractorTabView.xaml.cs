/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubcontractorTabView : ContentView
	{
		public SubcontractorTabView ()
		{
			// Builds the XAML-declared controls; named elements exist only after this.
			InitializeComponent ();
		}
	}
}
