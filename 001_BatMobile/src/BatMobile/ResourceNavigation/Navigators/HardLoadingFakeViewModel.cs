/*
 * View model for HardLoadingFakePage: it flags itself as hard-loading when built and has nothing
 * to load, so LoadVMAsync completes at once.
 */
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;

namespace BatMobile.ResourceNavigation.Navigators
{

	public class HardLoadingFakeViewModel : PageSkeletonViewModelBase
	{

		public override string NavigationId => string.Empty;

		public HardLoadingFakeViewModel() : base(true)
		{
			IsHardLoading = true;
		}

		protected override Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			return Task.FromResult(true);
		}
	}
}
