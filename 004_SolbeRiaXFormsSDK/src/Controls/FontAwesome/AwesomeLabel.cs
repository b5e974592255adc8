/*
 * A label that shows font icons. AwesomeType picks the font family through ToFontString, and
 * Rotating starts or stops an endless spin. Both act from bindable-property change callbacks. The
 * rotation is a stored Animation committed and aborted under one fixed name, so only the handle
 * with that name is ever cancelled.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.FontAwesome
{
    public class AwesomeLabel : Label
    {
        public static readonly BindableProperty AwesomeTypeProperty = BindableProperty.Create(
            propertyName: "AwesomeType",
            returnType: typeof(FontAwesomeTypes),
            declaringType: typeof(AwesomeLabel),
            defaultValue: FontAwesomeTypes.Regular,
            propertyChanged: OnTypeChanged
        );

        public static readonly BindableProperty RotatingProperty = BindableProperty.Create(
            propertyName: nameof(Rotating),
            returnType: typeof(bool),
            declaringType: typeof(AwesomeLabel),
            defaultValue: false,
            propertyChanged: RotatingChanged
        );

        private const string RotatingAnimationName = "RotationAnimation";
        /// <summary>
        /// Built again every time Rotating becomes true, starting from 0 degrees.
        /// </summary>
        private Xamarin.Forms.Animation _animation;

        public FontAwesomeTypes AwesomeType
        {
            get => (FontAwesomeTypes)GetValue(AwesomeTypeProperty);
            set => SetValue(AwesomeTypeProperty, value);
        }

        public bool Rotating
        {
            get => (bool)GetValue(RotatingProperty);
            set => SetValue(RotatingProperty, value);
        }

        public AwesomeLabel()
        {
            // Sets the family directly because the change callback does not run for the default
            // value Regular.
            FontFamily = FontAwesomeTypes.Regular.ToFontString();
        }

        static void RotatingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // On true, a fresh 0→360 animation is committed. On false, the named animation is
            // aborted and Rotation is reset to 0, so the icon does not stay at whatever angle it
            // had reached.
            if (bindable is AwesomeLabel label)
            {
                if (label.Rotating)
                {
                    label._animation = new Animation(r => label.Rotation = r, 0, 360, Easing.Linear);
                    label.RotateInfinite();
                }
                else
                {
                    label.AbortAnimation(RotatingAnimationName);
                    label.Rotation = 0;
                }
            }
        }

        private static void OnTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AwesomeLabel label = bindable as AwesomeLabel;
            // The cast does not need a check, because the property is typed FontAwesomeTypes.
            FontAwesomeTypes type = (FontAwesomeTypes)newValue;
            if (label != null)
            {
                label.FontFamily = type.ToFontString();
            }
        }

        private void RotateInfinite()
        {
            // Rate 16 ms and length 1000 ms give one full turn per second. The repeat callback
            // always returns true, so it loops until AbortAnimation is called with this name.
            _animation.Commit(this, RotatingAnimationName, 16, 1000, Easing.Linear, null, () => true);
        }

    }
}
