/*
 * Wizard control whose content comes from its paired XAML, compiled at build time.
 */
using BatMobile.SDK.Controls.Wizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WizardPtcSelectorChecklist : Wizard
	{
		public WizardPtcSelectorChecklist ()
		{
			// Builds the controls declared in the XAML.
			InitializeComponent ();
		}
	}
}
