using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyvoLor.Site.ViewModels;
using SyvoLor.SDK;
using SyvoLor.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Popups;

namespace SyvoLor.Site.Reserve.Export
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
	{
	}
}
