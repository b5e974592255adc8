/*
 * Code-behind for a tile view whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace BatMobile.Site
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SiteTreeTileView : SolbeRia.XForms.SDK.Controls.Buttons.RoundedButton
	{
		public SiteTreeTileView ()
		{
			// Builds the elements declared in the XAML; without this call the tile stays empty.
			InitializeComponent ();
		}
	}
}
