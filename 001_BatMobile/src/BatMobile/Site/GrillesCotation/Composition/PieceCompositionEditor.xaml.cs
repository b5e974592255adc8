/*
 * Popup page whose compiled XAML layout binds to the PiecesCompositionViewModel given to its
 * constructor.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.Composition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PieceCompositionEditor : TemplatedPopupPage
	{

		public PieceCompositionEditor(PiecesCompositionViewModel pVM)
		{
			// Set before InitializeComponent so bindings built from the XAML find the view model
			// as they are created.
			BindingContext = pVM;
			InitializeComponent();
		}
	}
}
