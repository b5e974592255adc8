/*
 * Implements a scaling action that uses the duration, easing and await settings from
 * AnimationBase, and reports whether it found an element to animate.
 */
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Behaviors
{
    /// <summary>
    /// Scales TargetObject when set, otherwise sender, to FinalScale; false when the target is not a
    /// VisualElement.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScaleAction : AnimationBase, SolbeRia.XForms.SDK.Animations.IAction
    {
        public static readonly BindableProperty FinalScaleProperty =
            BindableProperty.Create(nameof(FinalScale), typeof(double), typeof(ScaleAction), 1d);

        public double FinalScale
        {
            get => (double)GetValue(FinalScaleProperty);
            set => SetValue(FinalScaleProperty, value);
        }

        public async Task<bool> Execute(object sender, object parameter)
        {
            // TargetObject takes priority over sender. If TargetObject is set but is not a
            // VisualElement, sender is not tried and the method returns false.
            var targetElement = (TargetObject ?? sender) as VisualElement;
            if (targetElement == null)
                return false;

            // The animation starts here whether or not it is awaited. When Await is false, the
            // method returns true while the scale is still running.
            var scale = targetElement.ScaleTo(FinalScale, (uint)Duration, EasingFunction);
            if (Await)
                await scale;
            return true;
        }
    }
}
