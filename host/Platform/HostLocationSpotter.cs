// Stand-in for the SDK's Android LocationSpotter (005 Utils): no native views here, so a view's
// place on the screen is the sum of its own and its parents' positions.
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Host.Platform
{
    public class HostLocationSpotter : ILocationSpotter
    {
        public Point GetCoordinates(VisualElement view)
        {
            double x = 0, y = 0;
            for (Element element = view; element != null; element = element.Parent)
            {
                if (element is VisualElement visual)
                {
                    x += visual.X;
                    y += visual.Y;
                }
            }
            return new Point(x, y);
        }
    }
}
