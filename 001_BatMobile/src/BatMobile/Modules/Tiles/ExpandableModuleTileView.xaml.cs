/*
 * Code-behind for a content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules.Tiles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpandableModuleTileView  : ContentView
	{
		public ExpandableModuleTileView()
		{
			// Loads the XAML-defined layout into this view.
			InitializeComponent();
		
		}
	}
}
