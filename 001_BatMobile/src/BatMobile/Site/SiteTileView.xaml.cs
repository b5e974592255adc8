/*
 * Code-behind for a XAML-compiled content view whose constructor only builds the layout declared
 * in its markup.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.FontControls;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK;
using BatMobile.Site.Flags;

namespace BatMobile.Site
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SiteTileView : ContentView
	{
		public SiteTileView()
		{
			// Loads the markup and assigns its named elements, so code added after this call can
			// use them.
			InitializeComponent();
		}
	}
}
