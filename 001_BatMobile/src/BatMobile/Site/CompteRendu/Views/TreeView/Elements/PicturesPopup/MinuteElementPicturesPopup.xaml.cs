/*
 * Popup page that shows a note's pictures, bound to the view model it is given.
 */
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Services;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Animations;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.PicturesPopup {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteElementPicturesPopup : TemplatedPopupPage {
		public MinuteElementPicturesPopup(MinuteElementPicturesPopupViewModel vm) {
			// The binding context is set before InitializeComponent, so bindings built from the
			// XAML resolve against the view model.
			BindingContext = vm;
			InitializeComponent();
		}
	}
}
