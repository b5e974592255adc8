/*
 * Popup page whose compiled XAML layout binds to the MinuteNoteDelaySettingsViewModel its creator
 * supplies.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteNoteDelaySettingsPopup : TemplatedPopupPage
	{
		public MinuteNoteDelaySettingsPopup(MinuteNoteDelaySettingsViewModel vm)
		{
			// Set before InitializeComponent, so child elements built from the XAML inherit this
			// view model as their binding context.
			BindingContext = vm;
			InitializeComponent();
		}
	}
}
