using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubcontractorDescriptionTabView : ContentView
    {
    }
}
