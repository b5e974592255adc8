/*
 * A Xamarin.Forms button that shows either a caption or a chosen date, and in Date mode opens an
 * embedded nullable date picker when tapped. Bindable properties feed computed read-only
 * properties (FinalText, CanReset, ComputedTextColor, DatePickerEnabled), and each
 * property-changed callback raises notifications for the computed properties that depend on it so
 * bindings refresh. Date and the picker's NullableDate are kept in step in both directions, with
 * equality checks stopping the echo. The picker subscription is added in the constructor, removed
 * in the Unloaded handler and restored in the Loaded handler.
 */
using System;
using BatMobile.Site.Reserve.Base;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateChoiceButton : ContentButton
    {
        /// <summary>
        /// The same wrapper instance supplies the delegate for every add and remove, so each
        /// removal matches the delegate that was added.
        /// </summary>
        private WeakEventHandler<System.ComponentModel.PropertyChangedEventArgs> _datePickerPropertyHandler;

        /// <summary>
        /// Defaults to Date mode; a change refreshes DatePickerEnabled and FinalText.
        /// </summary>
        public static readonly BindableProperty DateModeProperty = BindableProperty.Create(nameof(DateMode), typeof(DateButoirModes), typeof(DateChoiceButton), DateButoirModes.Date, BindingMode.OneWay, propertyChanged: DateModeChanged);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(DateChoiceButton), false, BindingMode.OneWay, propertyChanged: IsSelectedChanged);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DateChoiceButton), string.Empty, BindingMode.OneWay, propertyChanged: TextChanged);
        /// <summary>
        /// Defaults to null; DateChanged pushes each new value into the picker.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(DateChoiceButton), null, BindingMode.OneWay, propertyChanged: DateChanged);
        public static readonly BindableProperty CanBeResetProperty = BindableProperty.Create(nameof(CanBeReset), typeof(bool), typeof(DateChoiceButton), false, BindingMode.OneWay, propertyChanged: CanBeResetChanged);
        public static readonly BindableProperty ResetCommandProperty = BindableProperty.Create(nameof(ResetCommand), typeof(Command), typeof(DateChoiceButton), null, BindingMode.OneWay);
        /// <summary>
        /// Has no callback, so changing DefaultValue alone does not raise a FinalText notification;
        /// the new value shows only after another notifying property changes.
        /// </summary>
        public static readonly BindableProperty DefaultValueProperty = BindableProperty.Create(nameof(DefaultValue), typeof(DateTime?), typeof(DateChoiceButton), null, BindingMode.OneWay);

        public static readonly BindableProperty NotSelectedBackgroundColorProperty = BindableProperty.Create(nameof(NotSelectedBackgroundColor), typeof(Color), typeof(DateChoiceButton), Color.Transparent, BindingMode.OneWay);
        /// <summary>
        /// These defaults are read from Application.Current.Resources when the class's static
        /// fields are initialised, so the keys "AppColor" and "AppColorLum030" must exist before
        /// the type is first used; a missing key makes type initialisation fail.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(DateChoiceButton), (Color)Application.Current.Resources["AppColor"], BindingMode.OneWay);
        public static readonly BindableProperty SelectedBorderColorProperty = BindableProperty.Create(nameof(SelectedBorderColor), typeof(Color), typeof(DateChoiceButton), (Color)Application.Current.Resources["AppColorLum030"], BindingMode.OneWay);
        /// <summary>
        /// Both text colours share OnTextColorChanged, which only refreshes ComputedTextColor.
        /// </summary>
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(DateChoiceButton), Color.White, BindingMode.OneWay, propertyChanged: OnTextColorChanged);
        public static readonly BindableProperty NotSelectedTextColorProperty = BindableProperty.Create(nameof(NotSelectedTextColor), typeof(Color), typeof(DateChoiceButton), Color.Black, BindingMode.OneWay, propertyChanged: OnTextColorChanged);

        /// <summary>
        /// Has no callback and no use in this class's logic; it is read only through bindings.
        /// </summary>
        public static readonly BindableProperty DisplayCalendarIconProperty = BindableProperty.Create(nameof(DisplayCalendarIcon), typeof(bool), typeof(DateChoiceButton), false, BindingMode.OneWay);

        public bool DisplayCalendarIcon
        {
            get
            {
                return (bool)GetValue(DisplayCalendarIconProperty);
            }
            set
            {
                SetValue(DisplayCalendarIconProperty, value);
            }
        }

        public Color SelectedTextColor
        {
            get
            {
                return (Color)GetValue(SelectedTextColorProperty);
            }
            set
            {
                SetValue(SelectedTextColorProperty, value);
            }
        }

        public Color NotSelectedTextColor
        {
            get
            {
                return (Color)GetValue(NotSelectedTextColorProperty);
            }
            set
            {
                SetValue(NotSelectedTextColorProperty, value);
            }
        }

        public Color SelectedBackgroundColor
        {
            get
            {
                return (Color)GetValue(SelectedBackgroundColorProperty);
            }
            set
            {
                SetValue(SelectedBackgroundColorProperty, value);
            }
        }

        public Color SelectedBorderColor
        {
            get
            {
                return (Color)GetValue(SelectedBorderColorProperty);
            }
            set
            {
                SetValue(SelectedBorderColorProperty, value);
            }
        }

        public Color NotSelectedBackgroundColor
        {
            get
            {
                return (Color)GetValue(NotSelectedBackgroundColorProperty);
            }
            set
            {
                SetValue(NotSelectedBackgroundColorProperty, value);
            }
        }
        public DateTime? DefaultValue
        {
            get
            {
                return (DateTime?)GetValue(DefaultValueProperty);
            }
            set
            {
                SetValue(DefaultValueProperty, value);
            }
        }

        public Command ResetCommand
        {
            get
            {
                return (Command)GetValue(ResetCommandProperty);
            }
            set
            {
                SetValue(ResetCommandProperty, value);
            }
        }
        public bool CanBeReset
        {
            get
            {
                return (bool)GetValue(CanBeResetProperty);
            }
            set
            {
                SetValue(CanBeResetProperty, value);
            }
        }
        public DateTime? Date
        {
            get
            {
                return (DateTime?)GetValue(DateProperty);
            }
            set
            {
                SetValue(DateProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public DateButoirModes DateMode
        {
            get
            {
                return (DateButoirModes)GetValue(DateModeProperty);
            }
            set
            {
                SetValue(DateModeProperty, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public bool DateModeIsDate => DateMode == DateButoirModes.Date;
        /// <summary>
        /// Mirrors DateModeIsDate; DateModeChanged raises the notification for this name.
        /// </summary>
        public bool DatePickerEnabled => DateModeIsDate;
        /// <summary>
        /// The date replaces the caption only in Date mode, when selected, and when it is non-null
        /// and differs from DefaultValue. A date equal to DefaultValue is treated as unchosen, so
        /// Text shows. The date is formatted as a short date in the current culture.
        /// </summary>
        public string FinalText => DatePickerEnabled && IsSelected && Date != null && Date != DefaultValue ? Date.Value.ToString("d") : Text;

        /// <summary>
        /// True only when reset is allowed and the button is selected; notified from both
        /// CanBeResetChanged and IsSelectedChanged.
        /// </summary>
        public bool CanReset => CanBeReset && IsSelected;

        /// <summary>
        /// Example: IsSelected false and IsEnabled false gives #353535 whatever
        /// NotSelectedTextColor is; IsSelected true gives SelectedTextColor even when disabled.
        /// </summary>
        public Color ComputedTextColor => IsSelected ? SelectedTextColor : (IsEnabled ? NotSelectedTextColor : Color.FromHex("#353535"));

        public DateChoiceButton()
        {
            // The default Command does nothing; tap behaviour comes from the ExecuteCommand
            // override, and callers can still replace it.
            Command = new Command(() => { });

            InitializeComponent();
            // Subscribing must follow InitializeComponent, which creates the datePicker field.
            _datePickerPropertyHandler = new WeakEventHandler<System.ComponentModel.PropertyChangedEventArgs>(DatePicker_PropertyChanged);
            datePicker.PropertyChanged += _datePickerPropertyHandler.Handler;
        }

        private void LifecycleEffect_Loaded(object sender, EventArgs e)
        {
            // Re-attaching the view restores the picker subscription removed on Unloaded.
            // Removing first keeps a single subscription when Loaded follows the constructor.
            datePicker.PropertyChanged -= _datePickerPropertyHandler.Handler;
            datePicker.PropertyChanged += _datePickerPropertyHandler.Handler;
        }

        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The as-cast with null-conditional calls makes the callback a no-op for any other
            // bindable type.
            var control = bindable as DateChoiceButton;
            control?.OnPropertyChanged(nameof(ComputedTextColor));
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DateChoiceButton;
            control?.OnPropertyChanged(nameof(FinalText));
        }
        private static void CanBeResetChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DateChoiceButton;
            control?.OnPropertyChanged(nameof(CanReset));
        }

        private static void DateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Unlike the other callbacks, this one writes back into the picker before notifying,
            // so it needs an explicit null check.
            var control = bindable as DateChoiceButton;

            if (control != null)
            {
                DateTime? newDate = (DateTime?)newValue;
                // Writing only on a difference stops a loop with DatePicker_PropertyChanged.
                // Example: the picker sets NullableDate to d, the handler sets Date to d, this
                // callback then sees d equal to the picker value and skips the write.
                if (newDate != control.datePicker.NullableDate)
                    control.datePicker.NullableDate = newDate;

                // Raised after the picker update so FinalText reflects the new Date.
                control?.OnPropertyChanged(nameof(FinalText));
            }
        }

        private static void IsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DateChoiceButton;
            // Selection feeds all three computed properties, so each is refreshed.
            control?.OnPropertyChanged(nameof(FinalText));
            control?.OnPropertyChanged(nameof(CanReset));
            control?.OnPropertyChanged(nameof(ComputedTextColor));
        }

        private static void DateModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DateChoiceButton;
            control?.OnPropertyChanged(nameof(DatePickerEnabled));
            control?.OnPropertyChanged(nameof(FinalText));
        }

        private void DatePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only NullableDate changes matter; every other picker notification is ignored.
            if (e.PropertyName == NullableDatePicker.NullableDateProperty.PropertyName)
            {
                // The same equality guard as in DateChanged keeps the two-way sync from echoing
                // back.
                if (Date != datePicker.NullableDate)
                    Date = datePicker.NullableDate;
            }
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            // While detached, picker changes no longer update Date until the Loaded handler
            // subscribes again.
            datePicker.PropertyChanged -= _datePickerPropertyHandler.Handler;
        }

        /// <summary>
        /// Empty override: nothing in this class reacts when the command's CanExecute changes.
        /// </summary>
        protected override void CommandCanExecuteChanged(object sender, EventArgs e)
        {
        }

        protected override void ExecuteCommand()
        {
            if (DateMode == DateButoirModes.Date)
            {
                // An unselected button presets the picker to today; through the picker
                // subscription, when attached, Date becomes today before the command runs.
                if (!IsSelected)
                {
                    datePicker.NullableDate = DateTools.LocalTodayAtMidnightUtc();
                }

                // Runs the command between the preset and the focus, so it sees the preset Date
                // and the picker opens afterwards.
                base.ExecuteCommand();

                // Focusing the picker lets the user change the preset or existing date.
                datePicker.Focus();
            }
            else
            {
                // Outside Date mode the picker is neither preset nor focused; only the base
                // command runs.
                base.ExecuteCommand();
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // IsEnabled is a base property with no callback here, so this override is where its
            // change refreshes ComputedTextColor; the nested call passes a different name and does
            // not recurse further.
            if (propertyName == IsEnabledProperty.PropertyName)
                this.OnPropertyChanged(nameof(ComputedTextColor));
        }
    }
}
