using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;

namespace BatMobile.Skeleton.Users.Edition
{
	/// <summary>
	/// Page d'edition d'un utilisateur
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserEditionPage : PageSkeleton, ITrackablePage
	{
	}
}
