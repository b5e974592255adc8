/*
 * Extends Entry with bindable styling values, a command that shows or hides the password, focusing
 * when the entry becomes visible, and greyed text while disabled. OnPropertyChanged drives three
 * behaviours: it mirrors IsFocused into the focus flag, focuses the entry when it turns visible,
 * and swaps TextColor when IsEnabled changes. With FocusWhenVisible on, becoming visible focuses
 * the entry at once and leaves a request that the next size allocation fulfils with a second Focus
 * call.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public partial class ExtendedEntry : Entry
    {
        public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create(nameof(SelectAllOnFocus), typeof(bool), typeof(ExtendedEntry), default(bool));
        public static readonly BindableProperty FocusWhenVisibleProperty = BindableProperty.Create(nameof(FocusWhenVisible), typeof(bool), typeof(ExtendedEntry), default(bool));
        /// <summary>
        /// The default corner radius is 3 on Android and 6 on every other platform. It is read
        /// once, when the type is initialised.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(double), typeof(ExtendedEntry), Device.RuntimePlatform == "Android" ? 3D : 6D);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedEntry), Color.LightGray);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ExtendedEntry), 1D);
        public static readonly BindableProperty BackColorProperty = BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(ExtendedEntry), Color.White);
        public static readonly BindableProperty FocusedColorProperty = BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(ExtendedEntry), Color.LightGray);

        public bool SelectAllOnFocus
        {
            get => (bool)GetValue(SelectAllOnFocusProperty);
            set => SetValue(SelectAllOnFocusProperty, value);
        }

        public bool FocusWhenVisible
        {
            get => (bool)GetValue(FocusWhenVisibleProperty);
            set => SetValue(FocusWhenVisibleProperty, value);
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

        /// <summary>
        /// Enabled only while Text contains a non-whitespace character; OnTextChanged re-queries it
        /// after each edit.
        /// </summary>
        public Command ShowHidePasswordCommand { get; set; }

        /// <summary>
        /// Holds the text colour saved when the entry is disabled, and restores it when the entry
        /// is enabled again. It keeps its default value until the first disable.
        /// </summary>
        private Color _cachedTextColor;
        /// <summary>
        /// Set when the entry becomes visible with FocusWhenVisible on, and cleared after the
        /// next size allocation calls Focus, so layout refocuses the entry only once.
        /// </summary>
        private bool _requireFocus;

        public ExtendedEntry()
        {
            // The can-execute test reads Text at the moment it is queried, so "  " disables the
            // command and "a" enables it.
            ShowHidePasswordCommand = new Command(ShowHidePassword, () => !string.IsNullOrWhiteSpace(Text));
        }

        private void ShowHidePassword()
        {
            // The cursor position is read before IsPassword is toggled and written back
            // afterwards, so the caret stays where the user left it.
            var cursorPosition = CursorPosition;
            IsPassword = !IsPassword;
            CursorPosition = cursorPosition;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsFocusedProperty.PropertyName)
            {
                // Keeps the flag in step with the platform focus state without raising GotFocus or
                // LostFocus.
                IsRealleyFocused = IsFocused;
            }

            if (FocusWhenVisible && propertyName == IsVisibleProperty.PropertyName && IsVisible)
            {
                // Focus is requested now, and the request is flagged for one more attempt after
                // the next layout.
                _requireFocus = true;
                Focus();
            }

            if (propertyName == IsEnabledProperty.PropertyName)
            {
                // For example, a Black entry turns DimGray when disabled and Black again when
                // enabled. If TextColor is changed while the entry is disabled, enabling it
                // restores the cached colour and drops that change.
                if (!IsEnabled)
                {
                    _cachedTextColor = TextColor;
                    TextColor = Color.DimGray;
                }
                else
                {
                    TextColor = _cachedTextColor;
                }
            }
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);
            // Re-queries CanExecute so the show/hide command's enabled state follows the new text.
            ShowHidePasswordCommand?.ChangeCanExecute();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            //on layout of the view iOS/Android needed to focus again for it to refocus
            if (IsVisible && FocusWhenVisible && _requireFocus)
            {
                // The flag is cleared before Focus is called, so a layout pass triggered by
                // focusing does not focus the entry again.
                _requireFocus = false;
                Focus();
            }
        }
    }
}
