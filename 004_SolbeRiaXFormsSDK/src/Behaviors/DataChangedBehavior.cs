using System;
using System.Globalization;
using SolbeRia.XForms.SDK.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Runs its actions on the element each time Binding takes a value that meets ComparisonCondition
    /// against Value ("True" matches true: Value is read as Binding's type).
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DataChangedBehavior : BehaviorPropertiesBase
    {
        public static readonly BindableProperty BindingProperty = BindableProperty.Create(nameof(Binding), typeof(object), typeof(DataChangedBehavior), propertyChanged: OnBindingChanged);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(DataChangedBehavior));
        public static readonly BindableProperty ComparisonConditionProperty = BindableProperty.Create(nameof(ComparisonCondition), typeof(ComparisonCondition), typeof(DataChangedBehavior), ComparisonCondition.Equal);

        public object Binding
        {
            get => GetValue(BindingProperty);
            set => SetValue(BindingProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ComparisonCondition ComparisonCondition
        {
            get => (ComparisonCondition)GetValue(ComparisonConditionProperty);
            set => SetValue(ComparisonConditionProperty, value);
        }

        private static async void OnBindingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (DataChangedBehavior)bindable;
            if (behavior.AssociatedObject == null || !behavior.IsConditionMet())
                return;
            foreach (IAction action in behavior.Actions)
                await action.Execute(behavior.AssociatedObject, null);
        }

        private bool IsConditionMet()
        {
            var value = Binding is IConvertible && Value is IConvertible ? Convert.ChangeType(Value, Binding.GetType(), CultureInfo.InvariantCulture) : Value;
            if (ComparisonCondition == ComparisonCondition.Equal || ComparisonCondition == ComparisonCondition.NotEqual)
                return Equals(Binding, value) == (ComparisonCondition == ComparisonCondition.Equal);
            var comparison = ((IComparable)Binding).CompareTo(value);
            switch (ComparisonCondition)
            {
                case ComparisonCondition.LessThan: return comparison < 0;
                case ComparisonCondition.LessThanOrEqual: return comparison <= 0;
                case ComparisonCondition.GreaterThan: return comparison > 0;
                default: return comparison >= 0;
            }
        }
    }
}
