/*
 * Code-behind for a XAML-compiled page that passes its view model and two false flags to the
 * PageSkeleton base constructor, then builds its markup-defined elements.
 */
using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;
using BatMobile.Export;
using BatMobile.Site.Obvobex;
using Humanizer;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Site.Clients.SharedAreas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedAreasContactsPage : PageSkeleton
    {
        public SharedAreasContactsPage(SharedAreasContactsViewModel sharedContactsVM) : base(sharedContactsVM, false, false)
        {
            // Builds the elements declared in the page's XAML; this runs after the base
            // constructor has already received the view model.
            InitializeComponent();
        }
    }
}
