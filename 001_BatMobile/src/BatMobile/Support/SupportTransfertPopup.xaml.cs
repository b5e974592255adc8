/*
 * Popup page bound to a SupportTransfertViewModel; the back button closes it only when background
 * clicks do.
 */
using BatMobile.SDK.Controls;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Support
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SupportTransfertPopup : PopupPageBase
	{
		public SupportTransfertPopup(SupportTransfertViewModel vm)
		{
			BindingContext = vm;
			InitializeComponent();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press, so the popup stays open.
			return !CloseWhenBackgroundIsClicked;
		}
	}
}
