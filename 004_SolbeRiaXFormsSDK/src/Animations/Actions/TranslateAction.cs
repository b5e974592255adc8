/*
 * Moves a visual element to a translation offset given by optional X and Y values when Execute
 * runs. An axis left null keeps the element's current TranslationX or TranslationY, so only the
 * given axis moves. With neither set nothing moves, yet Execute still returns true. The target,
 * the duration, the easing and whether to wait come from the inherited TargetObject, Duration,
 * EasingFunction and Await members.
 */
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Animations.Actions
{
    [Preserve(AllMembers = true)]
    public class TranslateAction : AnimationBase, IAction
    {
        /// <summary>
        /// The null defaults leave an axis where it is.
        /// </summary>
        public static readonly BindableProperty XProperty =
            BindableProperty.Create(nameof(X), typeof(double?), typeof(TranslateAction), null);

        public static readonly BindableProperty YProperty =
            BindableProperty.Create(nameof(Y), typeof(double?), typeof(TranslateAction), null);

        public double? X
        {
            get
            {
                return (double?)GetValue(XProperty);
            }
            set
            {
                SetValue(XProperty, value);
            }
        }

        public double? Y
        {
            get
            {
                return (double?)GetValue(YProperty);
            }
            set
            {
                SetValue(YProperty, value);
            }
        }

        public async Task<bool> Execute(object sender, object parameter)
        {
            VisualElement targetElement;

            // TargetObject wins over the sender. If it is set but is not a VisualElement, Execute
            // returns false.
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

            // Await only decides whether the returned task ends with the move or right away; both
            // branches make the same calls.
            if (Await)
            {
                if (X.HasValue && Y.HasValue)
                {
                    await Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, X.Value, Y.Value, (uint)Duration, EasingFunction);
                }
                else if (X.HasValue)
                {
                    // Example: X = 50 with TranslationY at 10 moves the element to the offset (50,
                    // 10).
                    await Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, X.Value, targetElement.TranslationY, (uint)Duration, EasingFunction);
                }
                else if (Y.HasValue)
                {
                    await Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, targetElement.TranslationX, Y.Value, (uint)Duration, EasingFunction);
                }
            }
            else
            {
                if (X.HasValue && Y.HasValue)
                {
                    Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, X.Value, Y.Value, (uint)Duration, EasingFunction);
                }
                else if (X.HasValue)
                {
                    Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, X.Value, targetElement.TranslationY, (uint)Duration, EasingFunction);
                }
                else if (Y.HasValue)
                {
                    Xamarin.Forms.ViewExtensions.TranslateTo(targetElement, targetElement.TranslationX, Y.Value, (uint)Duration, EasingFunction);
                }
            }

            return true;
        }
    }
}
