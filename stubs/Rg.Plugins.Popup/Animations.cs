// Replaces Rg.Plugins.Popup's animations (package Rg.Plugins.Popup): their settings; no platform draws them here.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class FadeAnimation : Rg.Plugins.Popup.Interfaces.Animations.IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
