/*
 * Maps each synchronization state to a display color and to a one-character glyph string, as
 * extension methods so callers can write state.GetStateColor() or state.GetMainIcon().
 */
using BatMobile.Site.Flags;
using BatMobile.Skeleton;
using Xamarin.Forms;

namespace BatMobile.Site.Flags
{
    public static class AncestorSynchronizationStateExtensions
    {
        /// <summary>
        /// A state not listed here falls to the default branch and gets a fixed hex color instead
        /// of an exception, so the method always returns a usable Color.
        /// </summary>
        public static Color GetStateColor(this AncestorSynchronizationState state)
        {
            switch (state)
            {
                case AncestorSynchronizationState.UpToDate:
                    return Color.LimeGreen;
                case AncestorSynchronizationState.ToBePulled:
                    return Color.FromHex("#0376f6");
                case AncestorSynchronizationState.ToBePushed:
                    return Color.Red;
                case AncestorSynchronizationState.ToBePulledPushed:
                    return Color.DarkOrange;
                case AncestorSynchronizationState.New:
                    return Color.DarkGray;
                default:
                    return Color.FromHex("#a6a6a6");
            }
        }

        /// <summary>
        /// UpToDate, ToBePulledPushed and New share one glyph, while the one-direction states
        /// ToBePulled and ToBePushed each get their own. Any other value returns an empty string,
        /// so the caller shows nothing rather than failing.
        /// </summary>
        public static string GetMainIcon(this AncestorSynchronizationState state)
        {
            switch (state)
            {
                case AncestorSynchronizationState.UpToDate:
                case AncestorSynchronizationState.ToBePulledPushed:
                case AncestorSynchronizationState.New:
                    return '\uF0C2'.ToString();
                case AncestorSynchronizationState.ToBePulled:
                    return '\uF0ED'.ToString();
                case AncestorSynchronizationState.ToBePushed:
                    return '\uF0EE'.ToString();
                default:
                    return string.Empty;
            }
        }
    }
}
