/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Buttons;

namespace BatMobile.Site.GED.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class GEDTile : ContentView
	{
		public GEDTile ()
		{
			// Builds the view's elements from the XAML; any named elements stay null until this
			// call returns.
			InitializeComponent ();
		}
	}
}
