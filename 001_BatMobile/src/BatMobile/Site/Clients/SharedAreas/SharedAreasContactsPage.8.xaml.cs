using BatMobile.Skeleton.Framework;

namespace BatMobile.Site.Clients.SharedAreas
{
	public partial class SharedAreasContactsPage : PageSkeleton
	{
	}
}
