/*
 * Gives the popup its parameterless constructor, which builds the layout declared in the XAML
 * markup.
 */
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Modules
{
	public partial class MissingModulesInformationsPopup : TemplatedPopupPage
	{
		public MissingModulesInformationsPopup()
		{
			// Without this call, the markup's controls are never created.
			InitializeComponent();
		}
	}
}
