/*
 * Page code-behind that passes its view model and two fixed flags to the PageSkeleton base.
 */
using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.MinutesList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinutesListPage : PageSkeleton
    {
        public MinutesListPage(IPageSkeletonViewModel vm) : base(vm, false, true)
        {
            // Builds the controls declared in the compiled XAML.
            InitializeComponent();
        }
    }
}
