/*
 * Page with a hard-loading view model, pushed while PartNavigator walks parts.
 */
using BatMobile.Skeleton.Framework;

namespace BatMobile.ResourceNavigation.Navigators
{
	public class HardLoadingFakePage : PageSkeleton
	{

		public HardLoadingFakePage() : 
			base(new HardLoadingFakeViewModel(), false, true)
		{
		
		}
	}
}
