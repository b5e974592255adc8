using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Animates a colour from fromColor to toColor, handing each step to callback; the task
        /// ends with true when the animation was cancelled.
        /// </summary>
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            return Animate(self, nameof(ColorTo), t => callback(Color.FromRgba(
                fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A))), length, easing);
        }

        /// <summary>
        /// Animates an opacity from fromOpacity to toOpacity, handing each step to callback.
        /// </summary>
        public static Task<bool> CustomFadeTo(this VisualElement self, double fromOpacity, double toOpacity, Action<double> callback, uint length = 250, Easing easing = null)
        {
            return Animate(self, nameof(CustomFadeTo), t => callback(fromOpacity + t * (toOpacity - fromOpacity)), length, easing);
        }

        private static Task<bool> Animate(VisualElement self, string name, Action<double> step, uint length, Easing easing)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            new Animation(step).Commit(self, name, 16, length, easing ?? Easing.Linear, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }
    }
}
