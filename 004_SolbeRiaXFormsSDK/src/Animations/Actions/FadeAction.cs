/*
 * Fades an element to a bindable target opacity; the element, duration, easing and whether to wait
 * come from AnimationBase and are read each time Execute runs.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Animations.Actions
{
    [Preserve(AllMembers = true)]
    public class FadeAction : AnimationBase, IAction
    {
        /// <summary>
        /// Defaults to 1.0, so an action left unset fades its element fully in.
        /// </summary>
        public static readonly BindableProperty FinalOpacityProperty =
           BindableProperty.Create(nameof(FinalOpacity), typeof(double), typeof(FadeAction), 1.0);

        public double FinalOpacity
        {
            get => (double)GetValue(FinalOpacityProperty);
            set => SetValue(FinalOpacityProperty, value);
        }

        /// <summary>
        /// Fades TargetObject when set, otherwise sender, to FinalOpacity; as RotateAction, false when the target is
        /// not a VisualElement.
        /// </summary>
        public async Task<bool> Execute(object sender, object parameter)
        {
            var targetElement = (TargetObject ?? sender) as VisualElement;
            if (targetElement == null)
                return false;

            // The fade starts here; when Await is false the method returns true while the
            // animation is still running.
            var fade = targetElement.FadeTo(FinalOpacity, (uint)Duration, EasingFunction);
            if (Await)
                await fade;
            return true;
        }
    }
}
