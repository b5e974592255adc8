/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Decoupage.Tile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DecoupageTileView : ContentView
	{
		public DecoupageTileView()
		{
			// Builds the XAML-declared content; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
