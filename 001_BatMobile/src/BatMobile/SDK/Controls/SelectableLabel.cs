/*
 * A Label subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [Preserve(Conditional = true)]
    public class SelectableLabel : Label
    {
        public SelectableLabel()
        {
        }
    }
}
