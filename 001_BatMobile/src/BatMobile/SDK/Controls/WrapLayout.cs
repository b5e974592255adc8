using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Lays its children out in a row and wraps them onto the next line when the row is full.
    /// </summary>
    public class WrapLayout : FlexLayout
    {
        public WrapLayout()
        {
            Wrap = FlexWrap.Wrap;
        }
    }
}
