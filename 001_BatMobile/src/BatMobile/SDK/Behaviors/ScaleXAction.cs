/*
 * Animates a visual element's requested width to FinalScale times its current requested width,
 * using the duration and easing from AnimationBase, and reports whether an element was found.
 */
using SolbeRia.XForms.SDK.Animations;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Behaviors
{
    [Preserve(AllMembers = true)]
    public class ScaleXAction : AnimationBase, IAction
    {
        public static readonly BindableProperty FinalScaleProperty =
            BindableProperty.Create(nameof(FinalScale), typeof(double), typeof(ScaleXAction), 1d, BindingMode.OneWay);

        public double FinalScale
        {
            get { return (double)GetValue(FinalScaleProperty); }
            set { SetValue(FinalScaleProperty, value); }
        }

        public Task<bool> Execute(object sender, object parameter)
        {
            VisualElement element;

            // A TargetObject that is not a VisualElement gives false; the method does not fall
            // back to sender.
            if (TargetObject != null)
                element = TargetObject as VisualElement;
            else
                element = sender as VisualElement;

            if (element == null)
                return Task.FromResult(false);

            // The animation runs from the current WidthRequest to FinalScale times that value, so
            // 200 with FinalScale 0.5 ends at 100. Both WidthRequest and MinimumWidthRequest
            // follow each step. Reusing the handle "animWidth" replaces any width animation still
            // running on the same element.
            element.Animate("animWidth", scale =>
            {
                element.WidthRequest = scale;
                element.MinimumWidthRequest = scale;
            }, element.WidthRequest, FinalScale * element.WidthRequest, length: (uint)Duration, easing: EasingFunction);

            // The task completes at once without checking Await, so callers never wait for the
            // width animation to finish.
            return Task.FromResult(true);
        }
    }
}
