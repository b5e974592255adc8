/*
 * XAML page built on the shared page skeleton around a supplied view model, reporting itself to
 * page tracking under a fixed name.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;

using Xamarin.Forms.Xaml;


namespace BatMobile.Skeleton.Settings.ReleaseNotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReleaseNotesPage : PageSkeleton, ITrackablePage
	{
		public string FriendlyName => "Release notes history";
		public bool TrackOnce => false;

		public ReleaseNotesPage(IPageSkeletonViewModel vm)
			: base(vm, false, false)
		{
			// Loads the compiled XAML layout into this page.
			InitializeComponent();
		}
	}
}
