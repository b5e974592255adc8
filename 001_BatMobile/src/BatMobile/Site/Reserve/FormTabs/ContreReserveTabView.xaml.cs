/*
 * Code-behind for a content view whose whole layout comes from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContreReserveTabView : ContentView
	{
		public ContreReserveTabView()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
