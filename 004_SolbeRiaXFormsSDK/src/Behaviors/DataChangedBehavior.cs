/*
 * Watches a bound value and, when it changes, compares it with Value under ComparisonCondition; if
 * the test passes, it runs the behavior's Actions one after another on the attached element.
 * OnBindingChanged is the only trigger. IsConditionMet reads Binding and Value at the moment of
 * the change, so changing Value or ComparisonCondition on its own runs nothing.
 */
using System;
using System.Collections;
using System.Globalization;
using SolbeRia.XForms.SDK.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Runs its actions, in order, each time the bound data changes and meets the condition against Value.
    /// Value may be written as text (e.g. "True"): it is converted to the type of the bound data.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DataChangedBehavior : BehaviorPropertiesBase
    {
        /// <summary>
        /// The change callback is what starts the actions; while AssociatedObject is null a change
        /// is skipped and not replayed later.
        /// </summary>
        public static readonly BindableProperty BindingProperty =
            BindableProperty.Create(nameof(Binding), typeof(object), typeof(DataChangedBehavior), propertyChanged: OnBindingChanged);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(DataChangedBehavior));

        /// <summary>
        /// Defaults to Equal; any condition not listed in IsConditionMet's switch also falls back
        /// to equality.
        /// </summary>
        public static readonly BindableProperty ComparisonConditionProperty =
            BindableProperty.Create(nameof(ComparisonCondition), typeof(ComparisonCondition), typeof(DataChangedBehavior), ComparisonCondition.Equal);

        public object Binding
        {
            get { return GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ComparisonCondition ComparisonCondition
        {
            get { return (ComparisonCondition)GetValue(ComparisonConditionProperty); }
            set { SetValue(ComparisonConditionProperty, value); }
        }

        private static async void OnBindingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (DataChangedBehavior)bindable;
            if (behavior.AssociatedObject == null || !behavior.IsConditionMet())
            {
                return;
            }

            // Each action is awaited before the next starts, so the actions run strictly in order;
            // each gets the attached element as sender and a null parameter.
            foreach (IAction action in behavior.Actions)
            {
                await action.Execute(behavior.AssociatedObject, null);
            }
        }

        private bool IsConditionMet()
        {
            object data = Binding;
            object value = Value;
            // Value is converted only when both sides are non-null and of different types.
            // Example: data true (bool) and Value "True" (string) becomes true through
            // Convert.ChangeType and compares equal; for an enum the text is parsed as a member
            // name.
            if (data != null && value != null && value.GetType() != data.GetType())
            {
                value = data is Enum
                    ? Enum.Parse(data.GetType(), value.ToString())
                    : Convert.ChangeType(value, data.GetType(), CultureInfo.InvariantCulture);
            }

            // Comparer.Default orders null before any value, so a null side equals only another
            // null; two non-null values that are not comparable make Compare throw.
            int comparison = Comparer.Default.Compare(data, value);
            switch (ComparisonCondition)
            {
                case ComparisonCondition.NotEqual:
                    return comparison != 0;
                case ComparisonCondition.LessThan:
                    return comparison < 0;
                case ComparisonCondition.LessThanOrEqual:
                    return comparison <= 0;
                case ComparisonCondition.GreaterThan:
                    return comparison > 0;
                case ComparisonCondition.GreaterThanOrEqual:
                    return comparison >= 0;
                default:
                    return comparison == 0;
            }
        }
    }
}
