using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterDrawer : Drawer
    {
    }
}
