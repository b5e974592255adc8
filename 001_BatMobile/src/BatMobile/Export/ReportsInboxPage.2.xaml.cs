using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsInboxPage : PageSkeleton
    {
    }
}
