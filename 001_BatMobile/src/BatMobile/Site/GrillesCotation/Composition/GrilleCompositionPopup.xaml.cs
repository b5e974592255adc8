/*
 * Popup page bound to the composition view model passed in; clicking the background asks that view
 * model to close the piece composition.
 */
using System;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.Composition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GrilleCompositionPopup : TemplatedPopupPage
	{
		public GrilleCompositionPopup(GrillePieceCompositionViewModel vm)
		{
			// Set before InitializeComponent, so the XAML bindings already have the view model as
			// their source.
			BindingContext = vm;
			InitializeComponent();
		}

		private async void GrilleCompo_BackgroundClicked(object sender, EventArgs e)
		{
			// If the context is null or another type, the click does nothing.
			if (BindingContext is GrillePieceCompositionViewModel gpcv)
			{
				await gpcv.ClosePieceCompositionAsync();
			}
		}
	}
}
