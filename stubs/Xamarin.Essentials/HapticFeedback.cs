// Replaces Xamarin.Essentials' HapticFeedback (package Xamarin.Essentials): no vibrator here, so, like the package on a platform without one, it throws FeatureNotSupportedException.
namespace Xamarin.Essentials
{
    public enum HapticFeedbackType
    {
        Click,
        LongPress
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click) => throw new FeatureNotSupportedException("No vibrator on this platform.");
    }
}
