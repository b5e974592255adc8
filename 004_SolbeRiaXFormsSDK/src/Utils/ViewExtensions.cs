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
            var taskCompletionSource = new TaskCompletionSource<bool>();
            new Animation(t => callback(Color.FromRgba(
                    fromColor.R + t * (toColor.R - fromColor.R),
                    fromColor.G + t * (toColor.G - fromColor.G),
                    fromColor.B + t * (toColor.B - fromColor.B),
                    fromColor.A + t * (toColor.A - fromColor.A))))
                .Commit(self, nameof(ColorTo), 16, length, easing ?? Easing.Linear, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }
    }
}
