/*
 * Frame subclass that carries its own per-corner radius value and can flash its background toward
 * a color and back in timed cycles. The base frame's rounding is zeroed at construction, and the
 * fade steps through precomputed gradients with short awaited delays.
 */
using System.Threading.Tasks;
using BatMobile.Resources;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class ExtendedFrame : Frame
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(ExtendedFrame),
            typeof(CornerRadius),
            typeof(ExtendedFrame)
        );

        /// <summary>
        /// Hides the base float CornerRadius with a per-corner value stored in
        /// CornerRadiusProperty.
        /// </summary>
        public new CornerRadius CornerRadius
        {
            get => (CornerRadius) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ExtendedFrame()
        {
            base.CornerRadius = 0;
        }

        public async Task FadeBackgroundColor(
            Color toColor,
            int cycles = 2,
            int fadeInDuration = 200,
            int fadeOutDuration = 200,
            int fadeOutDelay = 1000)
        {
            var fromColor = BackgroundColor;
            // One shade per 10 ms step, so the shade count approximates the duration: 200 ms gives
            // 20 shades; a duration of 1 or less gives a single shade.
            var fadeInShadesCount = fadeInDuration > 1 ? fadeInDuration / 10 : 1;
            var fadeOutShadesCount = fadeOutDuration > 1 ? fadeOutDuration / 10 : 1;
            var fadeInShades = Colors.GetColorGradient(fromColor, toColor, fadeInShadesCount);
            var fadeOutShades = Colors.GetColorGradient(toColor, fromColor, fadeOutShadesCount);

            var cycleCpt = 0;

            while (cycleCpt < cycles)
            {
                for (var cpt = 0; cpt < fadeInShades.Count; cpt++)
                {
                    BackgroundColor = fadeInShades[cpt];
                    await Task.Delay(10);
                }

                await Task.Delay(fadeOutDelay);

                for (var cpt = 0; cpt < fadeOutShades.Count; cpt++)
                {
                    BackgroundColor = fadeOutShades[cpt];
                    await Task.Delay(10);
                }

                cycleCpt++;
            }

            // Restores the starting color exactly, even when the last shade differs or cycles is
            // zero or negative.
            BackgroundColor = fromColor;
        }
    }
}
