// Stand-in for what Android's renderers do for the layout: each view shown gets a native view (IsPlatformEnabled), which
// measures what it shows (here a plain estimate of its text), and each page and popup shown is laid out at the screen's
// size (DeviceDisplay.MainDisplayInfo, in device-independent units), again when a page or popup comes on screen or the
// screen changes.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Host.Platform
{
    public static class HostLayout
    {
        private static readonly ConditionalWeakTable<Page, object> Shown = new ConditionalWeakTable<Page, object>();
        private static Application _app;
        private static bool _pending;

        /// <summary>From now on, lays out each page and popup that <paramref name="app"/> shows.</summary>
        public static void Show(Application app)
        {
            _app = app;
            app.PageAppearing += (s, page) =>
            {
                if (!Shown.TryGetValue(page, out _))
                {
                    Shown.Add(page, null);
                    page.DescendantAdded += (_, e) => Enable(e.Element);
                }
                Enable(page);
                Request();
            };
            DeviceDisplay.MainDisplayInfoChanged += (s, e) => Request();
        }

        /// <summary>The renderers' native views: each visual element within is on the platform.</summary>
        private static void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        /// <summary>As a layout pass on the next frame: once for all that asked it before.</summary>
        private static void Request()
        {
            if (_pending)
                return;
            _pending = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                _pending = false;
                LayOut();
            });
        }

        /// <summary>Lays out the main page (and its current pages), the modal pages and the popups at the screen's size.</summary>
        public static void LayOut()
        {
            var display = DeviceDisplay.MainDisplayInfo;
            if (_app?.MainPage == null || display.Density <= 0)
                return;
            var screen = new Rectangle(0, 0, display.Width / display.Density, display.Height / display.Density);
            foreach (var page in new[] { _app.MainPage }.Concat(_app.MainPage.Navigation.ModalStack).Concat(PopupNavigation.Instance.PopupStack))
            {
                page.Layout(screen);
                // Laid out again within when its bounds stay: a page pushed on a navigation page, a content changed.
                page.ForceLayout();
            }
        }

        /// <summary>
        /// The size a native view asks for: a text at about half its font size a character and 1.2 times it a line,
        /// wrapped to the width given, with the Material paddings of buttons and inputs; a view that shows no text takes
        /// the room given (as an Android view does in a bounded room), none in an unbounded one.
        /// </summary>
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double padX = 0, padY = 0, minHeight = 0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    break;
                case Button button:
                    text = button.Text;
                    (padX, padY, minHeight) = (16, 14, 48);
                    break;
                case InputView input:
                    // An entry, an editor or a search bar (whose icons take more room).
                    text = string.IsNullOrEmpty(input.Text) ? input.Placeholder : input.Text;
                    (padX, padY, minHeight) = (input is SearchBar ? 48 : 4, 12, 48);
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title;
                    (padX, padY, minHeight) = (4, 12, 48);
                    break;
                case DatePicker date:
                    text = date.Date.ToString(date.Format);
                    (padX, padY, minHeight) = (4, 12, 48);
                    break;
                case TimePicker time:
                    text = DateTime.Today.Add(time.Time).ToString(time.Format);
                    (padX, padY, minHeight) = (4, 12, 48);
                    break;
                case Image image:
                    return new SizeRequest(image.Source == null ? Size.Zero : new Size(24, 24));
                case CheckBox _:
                case Switch _:
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                default:
                    return new SizeRequest(new Size(Bounded(widthConstraint), Bounded(heightConstraint)));
            }
            double fontSize = view.GetValue(Label.FontSizeProperty) is double size && size > 0 ? size : 14;
            double charWidth = fontSize * 0.55, lineHeight = fontSize * 1.2;
            double room = double.IsInfinity(widthConstraint) ? double.MaxValue : Math.Max(widthConstraint - 2 * padX, charWidth);
            double width = 0, lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                double length = line.Length * charWidth;
                width = Math.Max(width, Math.Min(length, room));
                lines += Math.Max(1, Math.Ceiling(length / room));
            }
            return new SizeRequest(new Size(width + 2 * padX, Math.Max(lines * lineHeight + 2 * padY, minHeight)));
        }

        private static double Bounded(double constraint) => double.IsInfinity(constraint) ? 0 : constraint;
    }
}
