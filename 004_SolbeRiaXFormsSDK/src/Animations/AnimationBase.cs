using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Animations
{
    /// <summary>
    /// Settings shared by the animation actions: the element animated (the sender when unset),
    /// the duration in milliseconds, the easing and whether the action awaits the animation.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        public static readonly BindableProperty TargetObjectProperty = BindableProperty.Create(nameof(TargetObject), typeof(object), typeof(AnimationBase));
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(int), typeof(AnimationBase), 250);
        public static readonly BindableProperty EasingFunctionProperty = BindableProperty.Create(nameof(EasingFunction), typeof(Easing), typeof(AnimationBase), Easing.Linear);
        public static readonly BindableProperty AwaitProperty = BindableProperty.Create(nameof(Await), typeof(bool), typeof(AnimationBase), true);

        public object TargetObject { get => GetValue(TargetObjectProperty); set => SetValue(TargetObjectProperty, value); }
        public int Duration { get => (int)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
        public Easing EasingFunction { get => (Easing)GetValue(EasingFunctionProperty); set => SetValue(EasingFunctionProperty, value); }
        public bool Await { get => (bool)GetValue(AwaitProperty); set => SetValue(AwaitProperty, value); }
    }
}
