using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.ViewModels;
using BatMobile.SDK;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Popups;

namespace BatMobile.Site.Reserve.Export
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
	{
	}
}
