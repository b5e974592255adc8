using System.Xml.Serialization;
using BatMobile.Site.Adapters.Shared;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Response;
using BatMobile.Skeleton.Response.Shared;
using BatMobile.Site.Helpers.Rules;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Clients.SharedAreas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedAreasContactsPage : PageSkeleton
    {
    }
}
