/*
 * Code-behind for a XAML-defined content view, compiled at build time; it only loads that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.General
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteGeneralSettingsView : ContentView
	{
		public MinuteGeneralSettingsView()
		{
			// Builds the controls declared in the XAML; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
