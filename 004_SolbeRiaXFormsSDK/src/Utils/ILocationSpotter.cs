/*
 * Returns the coordinates of a visual element as a Point.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Utils
{
    public interface ILocationSpotter
    {
        Point GetCoordinates(VisualElement view);
    }
}
