using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK;

namespace BatMobile.Site.Clients.SharedAreas
{

    public partial class SharedAreasContactsPage : PageSkeleton
    {
    }
}
