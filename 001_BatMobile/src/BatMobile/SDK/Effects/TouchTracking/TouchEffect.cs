using Xamarin.Forms;

namespace BatMobile.SDK.Effects.TouchTracking
{
    /// <summary>
    /// Effect whose platform side reports every touch of the view it is attached to.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("BatMobile.TouchEffect")
        {
        }

        /// <summary>
        /// When true, the view keeps receiving a finger's touches after it leaves the view.
        /// </summary>
        public bool Capture { set; get; }

        /// <summary>
        /// Called by the platform side for each touch on <paramref name="element"/>.
        /// </summary>
        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
