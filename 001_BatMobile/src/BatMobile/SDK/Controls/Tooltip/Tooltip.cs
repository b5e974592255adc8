/*
 * Shows a transparent popup that holds a white, rounded, bordered and shadowed label with the
 * given text, placed at the target element's screen coordinates. The constructor gives the base
 * those coordinates and the current device orientation, then builds the view. The base reaches the
 * view through GetMainView, and the reference is dropped once the popup disappears.
 */
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace BatMobile.SDK.Controls.Tooltip
{
    public class Tooltip : MenuPopupBase
    {
        private View _mainView;

        public string Text { get; set; }

        public double CustomWidthRequest { get; set; }

        /// <summary>
        /// Position falls back to (0,0) when no ILocationSpotter is registered or it yields null; a
        /// width of -1 leaves sizing automatic.
        /// </summary>
        public Tooltip(VisualElement visualElement, string text = null, double width = -1)
            : base(null, DependencyService.Get<ILocationSpotter>()?.GetCoordinates(visualElement) ?? new Point(0, 0), DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? PageOrientation.Portrait : PageOrientation.Landscape)
        {
            this.CloseWhenBackgroundIsClicked = true;
            this.BackgroundColor = Color.Transparent;
            this.Text = text ?? string.Empty;
            this.CustomWidthRequest = width;
            // Must run after Text and CustomWidthRequest are assigned, because the label and width
            // are read only here; later changes to Text don't reach the label.
            this.InitializeVisualComponent();
        }

        private void InitializeVisualComponent()
        {
            _mainView = new PancakeView()
            {
                BackgroundColor = Color.White,
                Border = new Xamarin.Forms.PancakeView.Border()
                {
                    Color = Color.LightGray,
                    Thickness = 1
                },
                CornerRadius = 3,
                Content =
                new Label()
                {
                    Text = Text,
                    TextColor = Color.FromHex("#313131"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                },
                Padding = 10,
                Shadow = new DropShadow()
                {
                    Color = Color.FromHex("#2E384D")
                },
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // Only the exact -1 value skips the request; any other width, including 0, is applied.
            if (CustomWidthRequest != -1)
            {
                this._mainView.WidthRequest = CustomWidthRequest;
            }

            this.Content = _mainView;
        }

        protected override VisualElement GetMainView()
        {
            return _mainView;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // From here on GetMainView returns null.
            _mainView = null;
        }
    }
}
