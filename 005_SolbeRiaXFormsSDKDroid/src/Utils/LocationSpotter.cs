/*
 * Returns a view's on-screen position in device-independent units, taken from its Android
 * renderer.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Utils
{
    public class LocationSpotter: ILocationSpotter
    {
        public Point GetCoordinates(VisualElement view)
        {
            var locationWindow = new int[2];
            var renderer = Platform.GetRenderer(view).View;
            var density = renderer.Context.Resources.DisplayMetrics.Density;
            renderer.GetLocationOnScreen(locationWindow);
            // Pixel coordinates are divided by density; for example, (540, 1200) at density 3.0
            // gives (180, 400).
            return new Point(locationWindow[0] / density, locationWindow[1] / density);
        }
    }
}
