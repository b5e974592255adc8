// Replaces Rg.Plugins.Popup's animations (package Rg.Plugins.Popup): their settings; no platform draws them here.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// Empty in this stub, unlike the plugin's interface, which declares the Preparing, Disposing,
    /// Appearing and Disappearing steps an animation runs.
    /// </summary>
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

    public class MoveAnimation : FadeAnimation
    {
        public Rg.Plugins.Popup.Enums.MoveAnimationOptions PositionIn { get; set; }
        public Rg.Plugins.Popup.Enums.MoveAnimationOptions PositionOut { get; set; }
    }

    public class ScaleAnimation : MoveAnimation
    {
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Where the popup comes from and goes to.</summary>
    public enum MoveAnimationOptions
    {
        Center, Left, Right, Top, Bottom
    }
}
