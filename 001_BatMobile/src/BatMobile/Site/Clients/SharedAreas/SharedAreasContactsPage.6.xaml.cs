using BatMobile.Site.Backend;
using BatMobile.Site.Clients.ApplicationGlobal;
using BatMobile.Site.Clients.MenuBase;
using BatMobile.Skeleton.Framework;
using BatMobile.Model.Clients.CoOwnership;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace BatMobile.Site.Clients.SharedAreas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SharedAreasContactsPage : PageSkeleton
	{
	}
}
