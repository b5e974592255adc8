/*
 * Draws a fixed round avatar whose three layers follow its bindable properties: the path loads or
 * clears the photo, the loading flag shows and runs the spinner, and the placeholder fills the
 * label underneath.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    /// <summary>
    /// Round avatar of a history entry: the user's photo when its path is set, else the
    /// placeholder text (initials), with a spinner while the photo loads.
    /// </summary>
    public class AvatarFrame : Frame
    {
        /// <summary>
        /// A null or empty path clears the image source, leaving the placeholder text visible; any
        /// other value is read as a file path.
        /// </summary>
        public static readonly BindableProperty AvatarPathProperty = BindableProperty.Create(nameof(AvatarPath), typeof(string), typeof(AvatarFrame), null,
            propertyChanged: (b, o, n) => ((AvatarFrame)b)._image.Source = string.IsNullOrEmpty((string)n) ? null : ImageSource.FromFile((string)n));
        /// <summary>
        /// One flag sets both visibility and running, so the spinner is shown exactly while it
        /// runs.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(AvatarFrame), false,
            propertyChanged: (b, o, n) => ((AvatarFrame)b)._loading.IsRunning = ((AvatarFrame)b)._loading.IsVisible = (bool)n);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(AvatarFrame), null,
            propertyChanged: (b, o, n) => ((AvatarFrame)b)._placeholder.Text = (string)n);

        private readonly Image _image = new Image { Aspect = Aspect.AspectFill };
        private readonly ActivityIndicator _loading = new ActivityIndicator { IsVisible = false };
        private readonly Label _placeholder = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public string AvatarPath { get => (string)GetValue(AvatarPathProperty); set => SetValue(AvatarPathProperty, value); }
        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }

        public AvatarFrame()
        {
            // A 50 by 50 square with a corner radius of half its side, 25, makes a circle, and
            // IsClippedToBounds cuts the photo to it.
            WidthRequest = HeightRequest = 50;
            CornerRadius = 25;
            Padding = 0;
            HasShadow = false;
            IsClippedToBounds = true;
            // The photo draws over the initials, the spinner over both.
            Content = new Grid { Children = { _placeholder, _image, _loading } };
        }
    }
}
