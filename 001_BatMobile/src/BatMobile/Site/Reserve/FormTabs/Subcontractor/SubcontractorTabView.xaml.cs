/*
 * Code-behind for a XAML-compiled content view whose constructor only loads the layout declared in
 * markup.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubcontractorTabView : ContentView
	{
		public SubcontractorTabView()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
