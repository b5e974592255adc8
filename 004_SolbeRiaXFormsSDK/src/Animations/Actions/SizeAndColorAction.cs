/*
 * Animates the width, height and background color of a visual element together when Execute runs,
 * and returns without waiting for any of them. Each dimension goes either to an absolute final
 * size or to the element's size from the first run plus a shift; the absolute value wins when both
 * are set. That first-run size is kept in _initialSize and reused on later runs, so shifts do not
 * pile up. The color changes only when FinalColor differs from its default, Colors.NullColor.
 */
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Resources;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Animations.Actions
{
    public class SizeAndColorAction : AnimationBase, IAction
    {
        public static readonly BindableProperty FinalWidthProperty =
        BindableProperty.Create(nameof(FinalWidth), typeof(double?), typeof(SizeAndColorAction), null);

        public static readonly BindableProperty FinalColorProperty =
            BindableProperty.Create(nameof(FinalColor), typeof(Color), typeof(SizeAndColorAction), Colors.NullColor);

        public static readonly BindableProperty FinalHeightProperty =
            BindableProperty.Create(nameof(FinalHeight), typeof(double?), typeof(SizeAndColorAction), null);

        public static readonly BindableProperty WidthShiftProperty =
            BindableProperty.Create(nameof(WidthShift), typeof(double?), typeof(SizeAndColorAction), null);

        public static readonly BindableProperty HeightShiftShiftProperty =
            BindableProperty.Create(nameof(HeightShift), typeof(double?), typeof(SizeAndColorAction), null);

        /// <summary>
        /// Holds the width and height taken on the first run that found this still zero; shift
        /// targets add to it. Example: an element 100 wide at that run with WidthShift 20 always
        /// animates toward 120, even on a later run that starts at 120.
        /// </summary>
        Size _initialSize;
        public double? FinalHeight
        {
            get
            {
                return (double?)GetValue(FinalHeightProperty);
            }
            set
            {
                SetValue(FinalHeightProperty, value);
            }
        }

        public Color FinalColor
        {
            get
            {
                return (Color)GetValue(FinalColorProperty);
            }
            set
            {
                SetValue(FinalColorProperty, value);
            }
        }

        public double? FinalWidth
        {
            get
            {
                return (double?)GetValue(FinalWidthProperty);
            }
            set
            {
                SetValue(FinalWidthProperty, value);
            }
        }

        public double? WidthShift
        {
            get
            {
                return (double?)GetValue(WidthShiftProperty);
            }
            set
            {
                SetValue(WidthShiftProperty, value);
            }
        }

        public double? HeightShift
        {
            get
            {
                return (double?)GetValue(HeightShiftShiftProperty);
            }
            set
            {
                SetValue(HeightShiftShiftProperty, value);
            }
        }

        /// <summary>
        /// Returns true only when the element and each VisualElement up its Parent chain are
        /// visible. The walk stops at the first parent that is not a VisualElement.
        /// </summary>
        bool CanAnimate(VisualElement element)
        {
            var result = element.IsVisible;

            var parent = element.Parent as VisualElement;
            if (parent != null)
            {
                result &= CanAnimate(parent);
            }

            return result;
        }
        
        public Task<bool> Execute(object sender, object parameter)
        {
            VisualElement targetElement;

            if (TargetObject != null)
            {
                targetElement = TargetObject as VisualElement;
            }
            else
            {
                targetElement = sender as VisualElement;
            }

            // A missing target, or a hidden element or ancestor, returns false before anything is
            // changed.
            if (targetElement == null || !CanAnimate(targetElement))
            {
                return Task.FromResult(false);
            }

            // The size is captured only while _initialSize is still zero, so later runs keep the
            // first run's size.
            if (_initialSize.IsZero)
            {
                _initialSize = new Size(targetElement.Width, targetElement.Height);
            }

            if (FinalWidth.HasValue)
            {
                // The absolute width starts from WidthRequest, not from the laid-out Width.
                // MinimumWidthRequest follows each step so the layout does not keep the element
                // narrower than the animated value.
                targetElement.Animate("animWidth", c =>
                {
                    targetElement.WidthRequest = c;
                    targetElement.MinimumWidthRequest = c;
                }, targetElement.WidthRequest, FinalWidth.Value, length: (uint)Duration);
            }
            else if (WidthShift.HasValue)
            {
                // The shifted width starts from the current laid-out Width and ends at the
                // first-run width plus the shift, for example 100 + 20 = 120.
                targetElement.Animate("animWidth", c =>
                {
                    targetElement.WidthRequest = c;
                    targetElement.MinimumWidthRequest = c;
                }, targetElement.Width, _initialSize.Width + WidthShift.Value, length: (uint)Duration);
            }

            if (FinalHeight.HasValue)
            {
                // Same as the width case: the animation starts from HeightRequest and also drives
                // MinimumHeightRequest.
                targetElement.Animate("animHeight", c =>
                {
                    targetElement.HeightRequest = c;
                    targetElement.MinimumHeightRequest = c;
                }, targetElement.HeightRequest, FinalHeight.Value, length: (uint)Duration);
            }
            else if (HeightShift.HasValue)
            {
                // The animation starts from the laid-out Height and ends at the first-run height
                // plus HeightShift.
                targetElement.Animate("animHeight", c =>
                {
                    targetElement.HeightRequest = c;
                    targetElement.MinimumHeightRequest = c;
                }, targetElement.Height, _initialSize.Height + HeightShift.Value, length: (uint)Duration);
            }

            if (FinalColor != Colors.NullColor)
            {
                // Animates from the current BackgroundColor to FinalColor and writes each step
                // back to the element.
                targetElement.ColorTo(targetElement.BackgroundColor, FinalColor, c => targetElement.BackgroundColor = c, (uint)Duration);
            }

            // True means the animations were started, not that they finished.
            return Task.FromResult(true);
        }
    }
}
