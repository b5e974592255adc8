using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace BatMobile.Skeleton.Framework
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	/// <summary>
	/// Class providing the base functionality for all pages in application.
	/// </summary>
	public partial class PageSkeleton : ContentPage, IPageSkeleton
	{
	}
}
