/*
 * Three font style variants: Regular, Light and Solid.
 */
using Humanizer;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.FontControls
{
    public enum FontAwesomeTypes
    {
        Regular,
        Light,
        Solid
    }
}
