/*
 * Code-behind for a XAML page that passes its view model to the shared page base and builds its
 * compiled layout.
 */
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PresencesGroupsPage : PageSkeleton
    {
        #region Constructor

        public PresencesGroupsPage(IPageSkeletonViewModel vm) : base(vm, false, true)
        {
            // Creates the controls declared in the page's XAML, so none of them can be used before
            // this call.
            InitializeComponent();
        }

        #endregion
    }
}
