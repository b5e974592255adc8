using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;
using System.Runtime;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Authentication {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuthenticationPage : PageSkeleton {
    }
}
