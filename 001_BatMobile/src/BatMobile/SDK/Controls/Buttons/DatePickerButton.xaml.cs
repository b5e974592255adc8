/*
 * A content view for picking a date, exposing its text, colours, calendar-icon flag, selected date
 * and a reset command as bindable properties. Reset copies DefaultValue into SelectedDate.
 * ShowResetButton is computed from CanReset and SelectedDate, so the change callbacks for those
 * two properties raise PropertyChanged for it. The CanReset callback also makes ResetCommand
 * re-query whether it can run.
 */
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using System;
using System.ComponentModel;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Buttons
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DatePickerButton : ContentView
  {
    #region Constructors

    public DatePickerButton()
    {
      // The can-execute lambda reads CanReset on every query, but bound controls only ask again
      // when OnCanResetChanged calls ChangeCanExecute.
      this.ResetCommand = new Command(this.Reset, () => this.CanReset);
      this.PickCommand = new Command(this.FocusPicker);

      // Both commands are assigned before the XAML loads. Their auto-properties raise no change
      // notification, so a later assignment would not be announced to bindings made during
      // loading.
      InitializeComponent();
    }

    #endregion Constructors

    #region Properties

    #region public properties

    public bool DisplayCalendarIcon
    {
      get { return (bool)this.GetValue(DatePickerButton.DisplayCalendarIconProperty); }
      set { this.SetValue(DatePickerButton.DisplayCalendarIconProperty, value); }
    }

    public Color TextColor
    {
      get { return (Color)this.GetValue(DatePickerButton.TextColorProperty); }
      set { this.SetValue(DatePickerButton.TextColorProperty, value); }
    }

    public Command PickCommand { get; private set; }

    public Command ResetCommand { get; private set; }

    public DateTime? DefaultValue
    {
      get { return (DateTime?)this.GetValue(DatePickerButton.DefaultValueProperty); }
      set { this.SetValue(DatePickerButton.DefaultValueProperty, value); }
    }

    public Color ButtonBackgroundColor
    {
      get { return (Color)this.GetValue(DatePickerButton.ButtonBackgroundColorProperty); }
      set { this.SetValue(DatePickerButton.ButtonBackgroundColorProperty, value); }
    }

    public bool CanReset
    {
      get { return (bool)this.GetValue(DatePickerButton.CanResetProperty); }
      set { this.SetValue(DatePickerButton.CanResetProperty, value); }
    }

    public string Text
    {
      get => (string)this.GetValue(DatePickerButton.TextProperty);
      set => this.SetValue(DatePickerButton.TextProperty, value);
    }

    public DateTime? SelectedDate
    {
      get { return (DateTime?)this.GetValue(DatePickerButton.SelectedDateProperty); }
      set { this.SetValue(DatePickerButton.SelectedDateProperty, value); }
    }

    /// <summary>
    /// Has no BindableProperty behind it, so bindings see a new value only when the callbacks below
    /// raise PropertyChanged. For example, with CanReset true and SelectedDate null this is false,
    /// and it becomes true once a date is set.
    /// </summary>
    public bool ShowResetButton => this.CanReset && this.SelectedDate.HasValue;

    #endregion public properties

    #region Public BindableProperty

    public static readonly BindableProperty DefaultValueProperty = BindableProperty.Create("DefaultValue", typeof(DateTime?), typeof(DatePickerButton), default(DateTime?), BindingMode.OneWay);

    /// <summary>
    /// The callback keeps ShowResetButton in step with the date.
    /// </summary>
    public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create("SelectedDate", typeof(DateTime?), typeof(DatePickerButton), default(DateTime?), BindingMode.OneWay, propertyChanged: DatePickerButton.OnSelectedDateChanged);

    public static readonly BindableProperty DisplayCalendarIconProperty = BindableProperty.Create("DisplayCalendarIcon", typeof(bool), typeof(DatePickerButton), false, BindingMode.OneWay);

    /// <summary>
    /// The default caption comes from Wording.Skeleton.select until a Text value is bound or set.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(DatePickerButton), Wording.Skeleton.select, BindingMode.OneWay);
    /// <summary>
    /// Defaults to true, so reset is allowed until a binding turns it off. The callback updates
    /// both the command state and ShowResetButton.
    /// </summary>
    public static readonly BindableProperty CanResetProperty = BindableProperty.Create("CanReset", typeof(bool), typeof(DatePickerButton), true, BindingMode.OneWay, propertyChanged: DatePickerButton.OnCanResetChanged);

    public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(DatePickerButton), Color.Transparent, BindingMode.OneWay);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(DatePickerButton), Color.Black, BindingMode.OneWay);

    #endregion Public BindableProperty

    #endregion Properties

    #region Methods

    #region Propertychanged Callbacks

    private static void OnSelectedDateChanged(BindableObject bindable, object oldValue, object newValue)
    {
      if (bindable is DatePickerButton button)
      {
        button.OnPropertyChanged(nameof(DatePickerButton.ShowResetButton));
      }
    }

    private static void OnCanResetChanged(BindableObject bindable, object oldValue, object newValue)
    {
      if (bindable is DatePickerButton button)
      {
        // Re-evaluates the lambda from the constructor, which enables or disables any control
        // bound to ResetCommand.
        button.ResetCommand.ChangeCanExecute();
        button.OnPropertyChanged(nameof(DatePickerButton.ShowResetButton));
      }
    }

    #endregion Propertychanged Callbacks

    #region Event Callbacks

    /// <summary>
    /// If DefaultValue is null, the date is cleared and ShowResetButton turns false. If it holds a
    /// date, that date becomes selected and the reset button stays visible while CanReset is true.
    /// </summary>
    private void Reset() => this.SelectedDate = this.DefaultValue;
    private void FocusPicker() { }

    #endregion Event Callbacks

    #endregion Methods
  }
}
