/*
 * Rotates a visual element to a set angle when Execute runs. The angle is a bindable property that
 * defaults to 0.0. The target, the duration, the easing and whether to wait come from the
 * inherited TargetObject, Duration, EasingFunction and Await members.
 */
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Animations.Actions
{
    [Preserve(AllMembers = true)]
    public class RotateAction : AnimationBase, IAction
    {
        public static readonly BindableProperty RotationProperty =
           BindableProperty.Create(nameof(Rotation), typeof(double), typeof(RotateAction), 0.0);

        public double Rotation
        {
            get
            {
                return (double)GetValue(RotationProperty);
            }
            set
            {
                SetValue(RotationProperty, value);
            }
        }

        public async Task<bool> Execute(object sender, object parameter)
        {
            VisualElement targetElement;

            // TargetObject wins over the sender. If TargetObject is set but is not a
            // VisualElement, the cast gives null and Execute returns false, even when the sender
            // could rotate.
            if (TargetObject != null)
            {
                targetElement = TargetObject as VisualElement;
            }
            else
            {
                targetElement = sender as VisualElement;
            }

            if (targetElement == null)
            {
                return false;
            }

            // With Await the returned task ends when the rotation ends. Without it, Execute
            // returns true at once while the rotation keeps running.
            if (Await)
            {
                await Xamarin.Forms.ViewExtensions.RotateTo(targetElement, Rotation, (uint)Duration, EasingFunction);
            }
            else
            {
                Xamarin.Forms.ViewExtensions.RotateTo(targetElement, Rotation, (uint)Duration, EasingFunction);
            }

            return true;
        }
    }
}
