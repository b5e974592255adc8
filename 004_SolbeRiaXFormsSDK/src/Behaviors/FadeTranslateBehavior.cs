/*
 * Moves an element between two visual states according to a bound value. OnAttachedTo snaps the
 * element into place through InitVisualState, and each later change of Binding or ReferenceValue
 * animates opacity and translation together through OnStateChanged. IsOn works out the state on
 * every read by comparing the two values as text, ignoring case. Duration, the opacities, the
 * translations and HideIfOff are read only when a change happens, so editing them on their own
 * does not move the element.
 */
using System;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Fades and moves its element by the bound value: while Binding equals ReferenceValue the
    /// element shows at OnOpacity and (OffXTranslation, OffYTranslation); otherwise it goes to
    /// OffOpacity and (XTranslation, YTranslation), and is hidden when HideIfOff.
    /// </summary>
    public class FadeTranslateBehavior : BehaviorBase<VisualElement>
    {
        public static readonly BindableProperty BindingProperty = BindableProperty.Create(nameof(Binding), typeof(object), typeof(FadeTranslateBehavior), propertyChanged: OnStateChanged);
        /// <summary>
        /// Defaults to true, so a bound bool shows the element while it is true; changing the
        /// reference value also reruns the animation.
        /// </summary>
        public static readonly BindableProperty ReferenceValueProperty = BindableProperty.Create(nameof(ReferenceValue), typeof(object), typeof(FadeTranslateBehavior), true, propertyChanged: OnStateChanged);
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(int), typeof(FadeTranslateBehavior), 250);
        public static readonly BindableProperty OnOpacityProperty = BindableProperty.Create(nameof(OnOpacity), typeof(double), typeof(FadeTranslateBehavior), 1.0);
        public static readonly BindableProperty OffOpacityProperty = BindableProperty.Create(nameof(OffOpacity), typeof(double), typeof(FadeTranslateBehavior), 0.0);
        public static readonly BindableProperty XTranslationProperty = BindableProperty.Create(nameof(XTranslation), typeof(double), typeof(FadeTranslateBehavior), 0.0);
        public static readonly BindableProperty YTranslationProperty = BindableProperty.Create(nameof(YTranslation), typeof(double), typeof(FadeTranslateBehavior), 0.0);
        public static readonly BindableProperty OffXTranslationProperty = BindableProperty.Create(nameof(OffXTranslation), typeof(double), typeof(FadeTranslateBehavior), 0.0);
        public static readonly BindableProperty OffYTranslationProperty = BindableProperty.Create(nameof(OffYTranslation), typeof(double), typeof(FadeTranslateBehavior), 0.0);
        public static readonly BindableProperty HideIfOffProperty = BindableProperty.Create(nameof(HideIfOff), typeof(bool), typeof(FadeTranslateBehavior), false);

        public object Binding { get => GetValue(BindingProperty); set => SetValue(BindingProperty, value); }
        public object ReferenceValue { get => GetValue(ReferenceValueProperty); set => SetValue(ReferenceValueProperty, value); }
        public int Duration { get => (int)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
        public double OnOpacity { get => (double)GetValue(OnOpacityProperty); set => SetValue(OnOpacityProperty, value); }
        public double OffOpacity { get => (double)GetValue(OffOpacityProperty); set => SetValue(OffOpacityProperty, value); }
        public double XTranslation { get => (double)GetValue(XTranslationProperty); set => SetValue(XTranslationProperty, value); }
        public double YTranslation { get => (double)GetValue(YTranslationProperty); set => SetValue(YTranslationProperty, value); }
        public double OffXTranslation { get => (double)GetValue(OffXTranslationProperty); set => SetValue(OffXTranslationProperty, value); }
        public double OffYTranslation { get => (double)GetValue(OffYTranslationProperty); set => SetValue(OffYTranslationProperty, value); }
        public bool HideIfOff { get => (bool)GetValue(HideIfOffProperty); set => SetValue(HideIfOffProperty, value); }

        /// <summary>
        /// Compares the string forms ignoring case, so a bool true matches the text "true". Two
        /// nulls compare equal, while a null against a non-null value does not.
        /// </summary>
        private bool IsOn => string.Equals(Binding?.ToString(), ReferenceValue?.ToString(), StringComparison.OrdinalIgnoreCase);

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            // The element starts in the state that matches the current Binding, with no animation,
            // as soon as the behavior is attached.
            InitVisualState();
        }

        /// <summary>
        /// Puts the element in its state at once, without animation.
        /// </summary>
        public void InitVisualState()
        {
            var element = AssociatedObject;
            if (element == null)
                return;
            element.Opacity = IsOn ? OnOpacity : OffOpacity;
            // The on state uses the Off translations and the off state uses XTranslation and
            // YTranslation, the same pairing that OnStateChanged animates to.
            element.TranslationX = IsOn ? OffXTranslation : XTranslation;
            element.TranslationY = IsOn ? OffYTranslation : YTranslation;
            // The element is hidden only when it is off and HideIfOff is set. With HideIfOff false
            // it stays visible, even though the default OffOpacity of 0 leaves nothing to see.
            element.IsVisible = IsOn || !HideIfOff;
        }

        private static async void OnStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (FadeTranslateBehavior)bindable;
            var element = behavior.AssociatedObject;
            if (element == null)
                return;
            var isOn = behavior.IsOn;
            // Made visible before the animation so that the fade-in and the slide can be seen.
            if (isOn)
                element.IsVisible = true;
            var length = (uint)behavior.Duration;
            // The fade and the translation run in parallel, and the method resumes only once both
            // have finished.
            await System.Threading.Tasks.Task.WhenAll(
                element.FadeTo(isOn ? behavior.OnOpacity : behavior.OffOpacity, length),
                element.TranslateTo(isOn ? behavior.OffXTranslation : behavior.XTranslation, isOn ? behavior.OffYTranslation : behavior.YTranslation, length));
            // IsOn is read again rather than reusing isOn, so an element whose value switched back
            // to on during the animation is not hidden.
            if (!behavior.IsOn && behavior.HideIfOff)
                element.IsVisible = false;
        }
    }
}
