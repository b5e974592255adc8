/*
 * Keeps a two-way bindable nullable date in step with the picker's own Date. Setting NullableDate
 * copies a real date into Date. A user's pick flows back into NullableDate through the
 * DateSelected handler. Both handlers are held through WeakEventHandler wrappers, and the Unloaded
 * event from the attached lifecycle effect detaches the DateSelected handler.
 */
using System;
using Xamarin.Forms;
using BatMobile.Skeleton;
using Xamarin.CommunityToolkit.Effects;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls
{
    public class NullableDatePicker : DatePicker
    {
        /// <summary>
        /// Binds two-way by default, so a bound source receives picked dates; the default null
        /// means no date has been chosen.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create("NullableDate", typeof(DateTime?), typeof(NullableDatePicker), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnNullableDateChanged);

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        private WeakEventHandler<DateChangedEventArgs> _dateSelectedHandler;
        private WeakEventHandler<EventArgs> _lifeCycleEffectHandler;

        public NullableDatePicker()
        {
            _dateSelectedHandler = new WeakEventHandler<DateChangedEventArgs>(NullableDatePicker_DateSelected);
            _lifeCycleEffectHandler = new WeakEventHandler<EventArgs>(LifecycleEffect_Unloaded);
            DateSelected += _dateSelectedHandler.Handler;
            var lifeCycleEffect = new LifecycleEffect();
            lifeCycleEffect.Unloaded += _lifeCycleEffectHandler.Handler;
            Effects.Add(lifeCycleEffect);
        }

        private static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NullableDatePicker nullableDatePicker)
            {
                if (newValue is DateTime date)
                {
                    // The NO_DATE_SELECTED sentinel leaves Date untouched, and an equal date is
                    // not reassigned.
                    if (date != ApplicationServices.NO_DATE_SELECTED && date != nullableDatePicker.Date)
                    {
                        nullableDatePicker.Date = date;
                    }
                }
            }
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            // After unloading, later picks no longer update NullableDate.
            DateSelected -= _dateSelectedHandler.Handler;
        }

        private void NullableDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // DateTime equality compares ticks and ignores Kind, so a stored value with the same
            // ticks counts as unchanged.
            if (NullableDate.HasValue == false || NullableDate.Value != Date)
            {
                if (Date.Kind == DateTimeKind.Unspecified)
                {
                    // SpecifyKind keeps the ticks, so an unspecified 10:00 becomes local 10:00
                    // without shifting.
                    NullableDate = DateTime.SpecifyKind(Date, DateTimeKind.Local);
                }
                else
                {
                    // A Local date is converted to UTC, and a Utc date stays as it is.
                    NullableDate = Date.ToUniversalTime();
                }
            }
        }
    }
}
