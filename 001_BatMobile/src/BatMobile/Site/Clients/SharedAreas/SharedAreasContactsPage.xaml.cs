using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Clients.SharedAreas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedAreasContactsPage : PageSkeleton
    {
        public SharedAreasContactsPage(SharedAreasContactsViewModel sharedContactsVM) : base(sharedContactsVM, false, false)
        {
            // The base page already holds the view model when the compiled XAML layout loads.
            InitializeComponent();
        }
    }
}
