/*
 * Compiled XAML view whose bindings use the object passed to its constructor as their data
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WizardCreationChecklist
    {
		public WizardCreationChecklist (object vm)
		{
			BindingContext = vm;
			InitializeComponent ();
		}
	}
}
