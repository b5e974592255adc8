/*
 * Shows a popup page whose XAML bindings read from the server diagnostic view model passed in.
 */
using BatMobile.SDK.Controls;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Support.ServerDiagnostic {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServerDiagnosticPopup : PopupPageBase {
		
		public ServerDiagnosticPopup(ServerDiagnosticViewModel vm) {
			// Set first, so bindings built by InitializeComponent start with this view model as
			// source.
			BindingContext = vm;
			InitializeComponent();
		}
	}
}
