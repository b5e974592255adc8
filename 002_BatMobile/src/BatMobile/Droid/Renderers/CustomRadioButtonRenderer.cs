/*
 * Turns off the vertical scroll bar on each Android button built by this renderer, as soon as the
 * renderer is constructed; all other drawing and behaviour comes from the inherited
 * ButtonRenderer.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using BatMobile.Skeleton;
using BatMobile.Styles;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
    /// <summary>
    /// Button renderer with the vertical scroll bar switched off.
    /// </summary>
    public class CustomRadioButtonRenderer : ButtonRenderer
    {
        public CustomRadioButtonRenderer(Context ctx) : base(ctx)
        {
            VerticalScrollBarEnabled = false;
        }
    }
}
