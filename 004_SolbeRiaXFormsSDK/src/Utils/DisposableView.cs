/*
 * Base content view that requires subclasses to supply Dispose.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Utils
{
    public abstract class DisposableView : ContentView
    {
        public abstract void Dispose();
    }
}
