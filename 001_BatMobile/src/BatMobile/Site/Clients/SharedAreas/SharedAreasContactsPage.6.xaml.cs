using BatMobile.Skeleton.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace BatMobile.Site.Clients.SharedAreas
{
	public partial class SharedAreasContactsPage : PageSkeleton
	{
	}
}
