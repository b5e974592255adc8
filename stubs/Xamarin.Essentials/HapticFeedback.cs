// Replaces Xamarin.Essentials' HapticFeedback and Vibration (package Xamarin.Essentials, whose served build throws here): this machine has nothing that vibrates: a haptic feedback does nothing, a vibration is not supported.
using System;

namespace Xamarin.Essentials
{
    public enum HapticFeedbackType { Click, LongPress }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
        }
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration) => throw new FeatureNotSupportedException("Nothing vibrates on this machine.");
    }
}
