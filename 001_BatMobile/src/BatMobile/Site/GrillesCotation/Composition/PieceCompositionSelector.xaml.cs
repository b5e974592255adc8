/*
 * Popup page whose XAML-compiled view binds to the given grid piece composition view model.
 */
using BatMobile.Referentiel.GrillesCotation.Pieces;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.Composition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PieceCompositionSelector : TemplatedPopupPage
	{
		public PieceCompositionSelector(GrillePieceCompositionViewModel gVM)
		{
			// The context is set before InitializeComponent, so XAML bindings resolve against the
			// view model as soon as they are created.
			BindingContext = gVM;
			InitializeComponent();
		}
	}
}
