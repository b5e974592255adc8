/*
 * Extends the Xamarin.Forms Editor with bindable settings for border, background, focus colour,
 * padding, cursor position, a height cap and a switch that blocks line breaks. Three overrides act
 * on these settings. Disabling the control swaps its text colour to light gray, and enabling it
 * restores the earlier colour. The height cap limits the size reported from measurement, and when
 * the switch is on, line breaks are stripped from each text change. The remaining settings are
 * only held as bindable values here.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class ExtendedEditor : Editor
    {
        /// <summary>
        /// The default corner radius is 3 on Android and 6 on other platforms. This value and the
        /// other border, colour, padding and cursor values are stored but not read anywhere in this
        /// class.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(double), typeof(ExtendedEditor), Device.RuntimePlatform == "Android" ? 3D : 6D);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedEditor), Color.LightGray);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ExtendedEditor), 1D);
        public static readonly BindableProperty BackColorProperty = BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(ExtendedEditor), Color.White);
        public static readonly BindableProperty FocusedColorProperty = BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(ExtendedEditor), Color.LightGray);
        /// <summary>
        /// The default of 0 means no height cap, because OnMeasure only clamps when MaxHeight is
        /// nonzero.
        /// </summary>
        public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(ExtendedEditor), default(double));
        public static readonly BindableProperty CursorPositionProperty = BindableProperty.Create(nameof(CursorPosition), typeof(int), typeof(ExtendedEditor), default(int));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ExtendedEditor), new Thickness(0, 0, 0, 0));
        public static readonly BindableProperty LineBreaksDisabledProperty = BindableProperty.Create(nameof(LineBreaksDisabled), typeof(bool), typeof(ExtendedEditor), false);

        public bool LineBreaksDisabled
        {
            get => (bool)GetValue(LineBreaksDisabledProperty);
            set => SetValue(LineBreaksDisabledProperty, value);
        }

        public new Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public int CursorPosition
        {
            get => (int)GetValue(CursorPositionProperty);
            set => SetValue(CursorPositionProperty, value);
        }

        public double BorderRadius
        {
            get => (double)GetValue(BorderRadiusProperty);
            set => SetValue(BorderRadiusProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BackColor
        {
            get => (Color)GetValue(BackColorProperty);
            set => SetValue(BackColorProperty, value);
        }

        public Color FocusedColor
        {
            get => (Color)GetValue(FocusedColorProperty);
            set => SetValue(FocusedColorProperty, value);
        }

        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            set => SetValue(MaxHeightProperty, value);
        }

        /// <summary>
        /// Holds the text colour from the moment the control was last disabled, so it can be put
        /// back when the control is enabled again.
        /// </summary>
        private Color _cachedTextColor;

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // This runs after the base handling, so IsEnabled already holds its new value when it
            // is read below.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                if (!IsEnabled)
                {
                    _cachedTextColor = TextColor;
                    TextColor = Color.LightGray;
                }
                else
                {
                    // A TextColor set while the control is disabled is overwritten here by the
                    // cached colour.
                    TextColor = _cachedTextColor;
                }
            }

            if (propertyName == MaxHeightProperty.PropertyName)
            {
                // Changing MaxHeight does not change the content, so the layout is told to measure
                // again to apply the new cap.
                InvalidateMeasure();
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var request = base.OnMeasure(widthConstraint, heightConstraint);
            // The requested height is only ever lowered, never raised: with MaxHeight 120, a
            // measured height of 200 becomes 120, while 80 stays 80.
            if (MaxHeight != 0)
            {
                request = new SizeRequest(new Size(request.Request.Width, Math.Min(MaxHeight, request.Request.Height)));
            }

            return request;
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);

            if (LineBreaksDisabled && !string.IsNullOrEmpty(Text))
            {
                // Assigning Text calls this method again, but on that pass no line breaks are
                // left, so the replacement leaves the text unchanged. Both \n and \r are removed,
                // so a \r\n pair disappears entirely.
                Text = Text.Replace("\n", "").Replace("\r", "");
            }
        }
    }
}
