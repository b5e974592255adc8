using System.Xml.Serialization;
using SyvoLor.Site.Adapters.Shared;
using SyvoLor.Skeleton;
using SyvoLor.Skeleton.Framework;
using SyvoLor.Skeleton.Response;
using SyvoLor.Skeleton.Response.Shared;
using SyvoLor.Site.Helpers.Rules;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLor.Site.Clients.SharedAreas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedAreasContactsPage : PageSkeleton
    {
    }
}
