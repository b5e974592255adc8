/*
 * A Xamarin.Forms page that loads its compiled XAML layout for a given view model and, whenever it
 * is sized, swaps any background image for a solid themed color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Utils;
using BatMobile.Resources;
using BatMobile.Site.Audit.Elements;
using BatMobile.Skeleton.Framework;

namespace BatMobile.Site.Audit.FormTemplates.Composition {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AuditFormTemplatesCompositionPage : PageSkeleton {
        public AuditFormTemplatesCompositionPage (IPageSkeletonViewModel viewModel) : base (viewModel,
            false, true) {
            InitializeComponent ();
        }

        protected override void OnSizeAllocated (double width, double height) {
            base.OnSizeAllocated (width, height);

            // This runs after the base sizing and again on every later size change, so the plain
            // color replaces any background image set earlier.
            BackgroundImage = null;
            BackgroundColor = Colors.GetColor ("BackgroundColor");
        }
    }
}
