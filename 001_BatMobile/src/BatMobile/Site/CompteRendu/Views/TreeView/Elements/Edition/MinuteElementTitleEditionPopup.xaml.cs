/*
 * Shows a popup for editing an element's title in a web view, gives the view model a way to run
 * JavaScript there, and loads the editor through the base class.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteElementTitleEditionPopup : MinuteElementEditionPopupBase
	{
		public MinuteElementTitleEditionPopup(MinuteElementTitleEditionViewModel vm)
		{
			BindingContext = vm;
			InitializeComponent();

			// Set after InitializeComponent, because the webView field from the XAML exists only
			// after that call.
			vm.EvaluateJavascript = async script =>
			{
				return await webView.EvaluateJavaScriptAsync(script);
			};
		}

		public override async Task LoadEditorAsync()
		{
			// Hands this popup's web view to the base overload.
			await LoadEditorAsync(webView);
		}
	}
}
