// Replaces Xamarin.CommunityToolkit's RangeSlider (package Xamarin.CommunityToolkit): a lower and an upper value each kept between a minimum and a maximum and on the step (not clamped by the other: the bindings set them one after the other), each set by a slider.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class RangeSlider : ContentView
    {
        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue), typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay,
            coerceValue: (b, v) => ((RangeSlider)b).Coerce((double)v, ((RangeSlider)b).MinimumValue, ((RangeSlider)b).MaximumValue),
            propertyChanged: (b, o, n) => ((RangeSlider)b).OnValueChanged(((RangeSlider)b)._lower, (double)n, ((RangeSlider)b).LowerValueChanged));
        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue), typeof(double), typeof(RangeSlider), 1d, BindingMode.TwoWay,
            coerceValue: (b, v) => ((RangeSlider)b).Coerce((double)v, ((RangeSlider)b).MinimumValue, ((RangeSlider)b).MaximumValue),
            propertyChanged: (b, o, n) => ((RangeSlider)b).OnValueChanged(((RangeSlider)b)._upper, (double)n, ((RangeSlider)b).UpperValueChanged));

        private readonly Slider _lower = new Slider(0, 1, 0);
        private readonly Slider _upper = new Slider(0, 1, 1);
        private double _minimumValue, _maximumValue = 1;

        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;

        public double LowerValue { get => (double)GetValue(LowerValueProperty); set => SetValue(LowerValueProperty, value); }
        public double UpperValue { get => (double)GetValue(UpperValueProperty); set => SetValue(UpperValueProperty, value); }
        public double MinimumValue { get => _minimumValue; set { _minimumValue = value; _lower.Minimum = _upper.Minimum = value; } }
        public double MaximumValue { get => _maximumValue; set { _maximumValue = value; _lower.Maximum = _upper.Maximum = value; } }
        public double StepValue { get; set; }
        /// <summary>
        /// The label styles, the track size and the thumb radii are only stored: this stub draws
        /// two plain Xamarin.Forms sliders with no value labels, while the toolkit draws one track
        /// with two thumbs and labels styled by these settings.
        /// </summary>
        public Style LowerValueLabelStyle { get; set; }
        public Style UpperValueLabelStyle { get; set; }
        public Color TrackHighlightColor { get => _lower.MaximumTrackColor; set => _lower.MaximumTrackColor = _upper.MinimumTrackColor = value; }
        public Color LowerThumbBorderColor { get => _lower.ThumbColor; set => _lower.ThumbColor = value; }
        public Color UpperThumbBorderColor { get => _upper.ThumbColor; set => _upper.ThumbColor = value; }
        public double TrackSize { get; set; }
        public double LowerThumbRadius { get; set; }
        public double UpperThumbRadius { get; set; }

        public RangeSlider()
        {
            _lower.ValueChanged += (s, e) => LowerValue = e.NewValue;
            _upper.ValueChanged += (s, e) => UpperValue = e.NewValue;
            Content = new StackLayout { Children = { _lower, _upper } };
        }

        private double Coerce(double value, double min, double max)
        {
            if (StepValue > 0)
                value = MinimumValue + Math.Round((value - MinimumValue) / StepValue) * StepValue;
            return Math.Max(min, Math.Min(max, value));
        }

        private void OnValueChanged(Slider slider, double value, EventHandler changed)
        {
            slider.Value = value;
            changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
