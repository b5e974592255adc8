/*
 * Navigation page renderer that ignores the animated flag it receives. Push, pop and pop-to-root
 * all pass false to the base renderer, so page transitions never animate.
 */
using Android.Content;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace BatMobile.Droid.Renderers
{
    public class AnimationlessNavigationRenderer : NavigationPageRenderer
    {
        public AnimationlessNavigationRenderer(Context context) : base(context)
        {
            
        }
        
        protected override Task<bool> OnPopToRootAsync(Page page, bool animated)
        {
            // A caller asking for animated = true still gets the base behaviour with animation
            // turned off.
            return base.OnPopToRootAsync(page, false);
        }

        protected override Task<bool> OnPopViewAsync(Page page, bool animated)
        {
            return base.OnPopViewAsync(page, false);
        }

        protected override Task<bool> OnPushAsync(Page view, bool animated)
        {           
            return base.OnPushAsync(view, false);
        }
    }
}
