/*
 * Builds in code a popup that rises from the bottom for editing an appointment. It holds a
 * calendar, a start and end time range, a range slider from 0 to 23.5 in steps of 0.5, a state
 * drop-down, and cancel and validate buttons. Most controls bind to properties and commands on the
 * binding context. The close and open-time-picker commands bind to the popup itself. Swipe and
 * slider-change events go to the class's handlers.
 */
namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    using BatMobile.SDK.Controls;
    using BatMobile.SDK.Controls.Calendar;
    using BatMobile.SDK.Loc;
    using Rg.Plugins.Popup.Animations;
    using Rg.Plugins.Popup.Enums;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SwipeDirection = Xamarin.Forms.SwipeDirection;

    public partial class AppointmentPopup : BatMobile.SDK.Controls.CustomPopupPage
    {
        private AppointmentPopup @this;
        /// <summary>
        /// These are kept as fields so the class's event handlers can reach the controls after
        /// InitializeComponent has built them.
        /// </summary>
        private CustomCalendar calendar;
        private TimePicker lowerTimePicker;
        private TimePicker upperTimePicker;
        private ExtendedFrame timeRangeFrame;
        private RangeSlider periodSlider;
        private ScrollView scrollView;

        /// <summary>
        /// Creates every control and assigns Content, so all the fields stay null until this method
        /// has run.
        /// </summary>
        private void InitializeComponent()
        {
            @this = this;

            var customValueLabelStyle = new Style(typeof(Label));
            customValueLabelStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            customValueLabelStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            Resources = new ResourceDictionary { { "CustomValueLabelStyle", customValueLabelStyle } };

            Padding = new Thickness(0);
            HasSystemPadding = true;
            Animation = new MoveAnimation
            {
                DurationIn = 200,
                DurationOut = 200,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };

            // Title
            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 18,
                Padding = new Thickness(0, 14)
            };
            titleLabel.SetBinding(Label.TextProperty, "PopupTitle");
            var titleSwipe = new SwipeGestureRecognizer();
            titleSwipe.Swiped += TitleSwipeChanged;
            titleLabel.GestureRecognizers.Add(titleSwipe);

            // Calendar
            calendar = new CustomCalendar
            {
                Padding = new Thickness(20, 0),
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 260
            };
            calendar.SetBinding(CustomCalendar.StartDayProperty, "FirstDayOfWeek");
            calendar.SetBinding(CustomCalendar.MinDateProperty, "MinDate");
            calendar.SetBinding(CustomCalendar.DisableAllDatesProperty,
                new Binding("CanEdit", converter: FindResource<IValueConverter>("negateBooleanConverter")));
            calendar.SetBinding(CustomCalendar.SelectedStartDateProperty, "Date");
            var calendarSwipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            calendarSwipeLeft.Swiped += CustomCalendarSwipedLeft;
            calendar.GestureRecognizers.Add(calendarSwipeLeft);
            var calendarSwipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            calendarSwipeRight.Swiped += CustomCalendarSwipedRight;
            calendar.GestureRecognizers.Add(calendarSwipeRight);

            // Time slot
            var timeSlotLabel = new Label
            {
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            timeSlotLabel.SetBinding(Label.TextProperty, Localized("Wording.Business", "timeSlot"));

            lowerTimePicker = new TimePicker { IsVisible = false };
            lowerTimePicker.SetBinding(TimePicker.TimeProperty, "StartTime");
            upperTimePicker = new TimePicker { IsVisible = false };
            upperTimePicker.SetBinding(TimePicker.TimeProperty, "EndTime");

            var separatorLabel = new Label
            {
                Text = "-",
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 18
            };

            timeRangeFrame = new ExtendedFrame
            {
                Padding = new Thickness(5, 0),
                BackgroundColor = Color.White,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    Children =
                    {
                        CreateTimeButton("StartTimeString", lowerTimePicker),
                        separatorLabel,
                        CreateTimeButton("EndTimeString", upperTimePicker)
                    }
                }
            };
            timeRangeFrame.SetValue(ExtendedFrame.CornerRadiusProperty, new CornerRadius(5));

            var timeRangeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(30, 0, 25, 5),
                Children = { timeSlotLabel, timeRangeFrame, lowerTimePicker, upperTimePicker }
            };

            // Period slider
            periodSlider = new RangeSlider
            {
                Margin = new Thickness(30, 0),
                MinimumValue = 0,
                MaximumValue = 23.5,
                StepValue = 0.5,
                LowerValueLabelStyle = customValueLabelStyle,
                UpperValueLabelStyle = customValueLabelStyle,
                TrackHighlightColor = FindResource<Color>("AppColor"),
                LowerThumbBorderColor = FindResource<Color>("AppColor"),
                UpperThumbBorderColor = FindResource<Color>("AppColor"),
                TrackSize = 10,
                LowerThumbRadius = 5,
                UpperThumbRadius = 5
            };
            periodSlider.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            periodSlider.SetBinding(RangeSlider.LowerValueProperty, "StartDoubleTime");
            periodSlider.SetBinding(RangeSlider.UpperValueProperty, "EndDoubleTime");
            periodSlider.LowerValueChanged += RangeSlider_LowerValueChanged;
            periodSlider.UpperValueChanged += RangeSlider_UpperValueChanged;

            // Appointment state
            var stateLabel = new Label
            {
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            stateLabel.SetBinding(Label.TextProperty, Localized("Wording.Business", "appointmentState"));

            var stateDropDown = new DropDownPicker
            {
                HeightRequest = 40,
                ClickedTextColor = Color.White
            };
            stateDropDown.SetBinding(DropDownPicker.ButtonBorderColorProperty, "BorderColor");
            stateDropDown.SetBinding(DropDownPicker.ButtonBackgroundColorProperty, "BackgroundColor");
            stateDropDown.SetBinding(ContentButton.TextColorProperty, "TextColor");
            stateDropDown.SetBinding(DropDownPicker.ItemsSourceProperty, "StatesList");
            stateDropDown.SetBinding(DropDownPicker.SelectedItemProperty, "State", BindingMode.TwoWay);
            stateDropDown.SetBinding(VisualElement.IsEnabledProperty, "IsNotSubcontractor");
            stateDropDown.SetValue(DropDownPicker.PositionProperty, DropDownPosition.Top);

            var stateLayout = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 15),
                Margin = new Thickness(30, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { stateLabel, stateDropDown }
            };

            scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Children =
                    {
                        calendar,
                        CreateSeparator(new Thickness(0, 10, 0, 20)),
                        timeRangeLayout,
                        periodSlider,
                        CreateSeparator(new Thickness(0, 20, 0, 0)),
                        stateLayout
                    }
                }
            };

            // Buttons
            var cancelLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 16
            };
            cancelLabel.SetBinding(Label.TextProperty, Localized("Wording.Skeleton", "cancel"));

            var cancelButton = new RoundedButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = FindResource<Color>("AppColorLum030"),
                Content = cancelLabel
            };
            cancelButton.SetValue(RoundedButton.PaddingProperty, new Thickness(25, 10, 25, 10));
            cancelButton.SetValue(RoundedButton.RadiusProperty, 5f);
            cancelButton.SetValue(ContentButton.ClickedTextColorProperty, FindResource<Color>("AppColorLum030"));
            cancelButton.SetBinding(ContentButton.CommandProperty, new Binding("ClosePopupCommand", source: this));

            var validateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 18
            };
            validateLabel.SetBinding(Label.TextProperty, Localized("Wording.Skeleton", "validate"));

            var validateButton = new RoundedButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ClickedOpacity = 0.75,
                BackgroundColor = FindResource<Color>("AppColorLum030"),
                Content = validateLabel
            };
            validateButton.SetValue(RoundedButton.RadiusProperty, 5f);
            validateButton.SetValue(RoundedButton.PaddingProperty, new Thickness(25, 10, 25, 10));
            validateButton.SetBinding(ContentButton.CommandProperty, "ValidateCommand");

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(10, 0, 10, 10),
                Children = { cancelButton, validateButton }
            };

            var contentLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    titleLabel,
                    CreateSeparator(new Thickness(0)),
                    scrollView,
                    CreateSeparator(new Thickness(0, 0, 0, 10)),
                    buttonsLayout
                }
            };

            var rootFrame = new ExtendedFrame
            {
                HeightRequest = 630,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                HasShadow = false,
                VerticalOptions = LayoutOptions.End,
                Content = contentLayout
            };
            rootFrame.SetValue(ExtendedFrame.CornerRadiusProperty, new CornerRadius(20, 20, 0, 0));
            AbsoluteLayout.SetLayoutBounds(rootFrame, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(rootFrame, AbsoluteLayoutFlags.All);

            Content = rootFrame;
        }

        /// <summary>
        /// Tapping the button runs the popup's OpenTimePickerCommand with the given hidden picker
        /// as its parameter, so one command serves both the start and the end time.
        /// </summary>
        private ContentButton CreateTimeButton(string textPath, TimePicker picker)
        {
            var timeLabel = new Label
            {
                TextColor = FindResource<Color>("AppColorLum030"),
                FontSize = 18
            };
            timeLabel.SetBinding(Label.TextProperty, textPath);

            var button = new ContentButton
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                ClickedTextColor = FindResource<Color>("AppColor"),
                Content = timeLabel
            };
            button.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            button.SetBinding(ContentButton.CommandProperty, new Binding("OpenTimePickerCommand", source: this));
            // The path "." on the picker source passes the picker object itself.
            button.SetBinding(ContentButton.CommandParameterProperty, new Binding(".", source: picker));
            return button;
        }

        private static BoxView CreateSeparator(Thickness margin)
        {
            return new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#F2F2F2"),
                Margin = margin
            };
        }

        /// <summary>
        /// Gets a localized-text binding from a LocExtension outside XAML, with no service
        /// provider.
        /// </summary>
        private static BindingBase Localized(string dictionary, string key)
        {
            var extension = new LocExtension { Dict = dictionary, Assembly = "BatMobile", Text = key };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        /// <summary>
        /// Needs Application.Current to be set and the key to hold a value of type T.
        /// </summary>
        private static T FindResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }
    }
}
