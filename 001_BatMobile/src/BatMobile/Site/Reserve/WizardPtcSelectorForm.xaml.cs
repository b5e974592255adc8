/*
 * Code-behind for a Wizard whose layout is defined in compiled XAML; it adds no behaviour of its
 * own.
 */
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.SDK.Controls.Wizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using HtmlAgilityPack;
using Xamarin.Essentials;

namespace BatMobile.Site.Reserve
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WizardPtcSelectorForm : Wizard
	{
		public WizardPtcSelectorForm()
		{
			// Builds the controls declared in the XAML, so named elements stay null until this
			// runs.
			InitializeComponent();
		}
	}
}
