/*
 * Builds the page by passing its view model and two fixed flags to the base constructor.
 */
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.MinuteMenu
{
    public partial class MinuteMenuPage
    {
        public MinuteMenuPage(Skeleton.Framework.IPageSkeletonViewModel vm)
            : base(vm, false, true)
        {
            // Loads the XAML layout, which happens only after the base constructor has received
            // the view model.
            InitializeComponent();
        }
    }
}
