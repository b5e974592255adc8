/*
 * Holds the settings for a Xamarin.Forms view that pairs an icon glyph with a text label: glyph
 * and label text, colors, font sizes, icon font style, a shadow flag, and a command with its
 * parameter. The compiled XAML layout reads these settings. When the command is replaced, the view
 * moves its CanExecuteChanged subscription from the old command to the new one and re-evaluates at
 * once. A parameter change also re-evaluates. Each evaluation sets IsEnabled from the command's
 * CanExecute for the current parameter.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.FontControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AwesomeLabeledButton : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// Shadow is on by default. Like every property here it is registered two-way, so a value
        /// set on the view also flows back to a bound source.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool),
            typeof(AwesomeLabeledButton), true, BindingMode.TwoWay);

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        /// <summary>
        /// The default is stored as the literal characters of an XML entity reference, because C#
        /// string literals do not interpret entities.
        /// </summary>
        public static readonly BindableProperty AwesomeTextProperty = BindableProperty.Create(nameof(AwesomeText), typeof(string),
            typeof(AwesomeLabeledButton), "&#xf00d;", BindingMode.TwoWay);

        public string AwesomeText
        {
            get => (string)GetValue(AwesomeTextProperty);
            set => SetValue(AwesomeTextProperty, value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(AwesomeLabeledButton), "", BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Registered with OnCommandChanged, so assigning a command wires up its enable tracking.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(AwesomeLabeledButton), null, BindingMode.TwoWay, null, OnCommandChanged);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color),
            typeof(AwesomeLabeledButton), Color.White, BindingMode.TwoWay);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public static readonly BindableProperty AwesomeColorProperty = BindableProperty.Create(nameof(AwesomeColor), typeof(Color),
            typeof(AwesomeLabeledButton), Color.White, BindingMode.TwoWay);

        public Color AwesomeColor
        {
            get => (Color)GetValue(AwesomeColorProperty);
            set => SetValue(AwesomeColorProperty, value);
        }

        /// <summary>
        /// The default is cast to double because BindableProperty requires the default's type to
        /// match the declared type, and a plain int 20 would be rejected.
        /// </summary>
        public static readonly BindableProperty AwesomeFontSizeProperty = BindableProperty.Create(nameof(AwesomeFontSize), typeof(double),
            typeof(AwesomeLabeledButton), (double)20, BindingMode.TwoWay);

        public double AwesomeFontSize
        {
            get => (double)GetValue(AwesomeFontSizeProperty);
            set => SetValue(AwesomeFontSizeProperty, value);
        }

        public static readonly BindableProperty TextFontSizeProperty = BindableProperty.Create(nameof(TextFontSize), typeof(double),
            typeof(AwesomeLabeledButton), (double)20, BindingMode.TwoWay);

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public static readonly BindableProperty AwesomeTypeProperty = BindableProperty.Create(nameof(AwesomeType), typeof(FontAwesomeTypes),
            typeof(AwesomeLabeledButton), FontAwesomeTypes.Light, BindingMode.TwoWay);

        public FontAwesomeTypes AwesomeType
        {
            get => (FontAwesomeTypes)GetValue(AwesomeTypeProperty);
            set => SetValue(AwesomeTypeProperty, value);
        }

        /// <summary>
        /// Registered with OnCommandParameterChanged, because the command's CanExecute result can
        /// depend on the parameter.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object),
            typeof(AwesomeLabeledButton), null, BindingMode.TwoWay, null, OnCommandParameterChanged);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        #endregion Bindable Properties

        #region Constructors/Destructors/InitializeComponent

        /// <summary>
        /// Loads the compiled XAML that binds to the properties above.
        /// </summary>
        public AwesomeLabeledButton() => InitializeComponent();

        #endregion Constructors/Destructors/InitializeComponent

        #region Methods

        #region Command Changed

        /// <summary>
        /// Unsubscribing from the old command means it no longer toggles this view. The immediate
        /// call with null arguments syncs IsEnabled, because the new command may not raise
        /// CanExecuteChanged until later.
        /// </summary>
        protected static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Any bindable object that is not this view type is ignored by the as-cast.
            AwesomeLabeledButton contentView = bindable as AwesomeLabeledButton;
            if (contentView != null)
            {
                var oldCommand = oldValue as ICommand;
                if (oldCommand != null)
                    oldCommand.CanExecuteChanged -= contentView.CommandCanExecuteChanged;

                var newCommand = newValue as ICommand;
                // When the new value is null, no re-evaluation happens here, and IsEnabled keeps
                // whatever value it had before.
                if (newCommand != null)
                {
                    newCommand.CanExecuteChanged += contentView.CommandCanExecuteChanged;
                    contentView.CommandCanExecuteChanged(null, null);
                }
            }
        }

        #endregion Command Changed

        #region Command Parameter Changed

        protected static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AwesomeLabeledButton contentView = bindable as AwesomeLabeledButton;
            if (contentView != null)
                contentView.CommandCanExecuteChanged(null, null);
        }

        #endregion Command Parameter Changed

        #region Command Can Execute Changed

        /// <summary>
        /// The sender and event arguments are never read, which is why the callbacks above pass
        /// null. Example: with no command, the null-conditional yields null and ?? turns it into
        /// false, disabling the view. A command whose CanExecute returns true for the current
        /// parameter enables it.
        /// </summary>
        protected virtual void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            IsEnabled = Command?.CanExecute(CommandParameter) ?? false;
        }

        #endregion Command Can Execute Changed

        #endregion Methods

    }
}
