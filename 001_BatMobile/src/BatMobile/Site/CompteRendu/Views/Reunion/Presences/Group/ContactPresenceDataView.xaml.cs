/*
 * Builds in code a contact's attendance card, with call and e-mail buttons, attendance choices,
 * penalty, summons and diffusion rows bound to the data context.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
	public partial class ContactPresenceDataView : ContentView
	{
		/// <summary>
		/// The named fields are created and registered in the name scope before the rows use them.
		/// </summary>
		private void InitializeComponent()
		{
			cpdv = this;
			thisPresence = new Grid();
			callButton = new RoundedButton();

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("cpdv", this);
			if (StyleId == null)
				StyleId = "cpdv";
			nameScope.RegisterName("thisPresence", thisPresence);
			if (thisPresence.StyleId == null)
				thisPresence.StyleId = "thisPresence";
			nameScope.RegisterName("callButton", callButton);
			if (callButton.StyleId == null)
				callButton.StyleId = "callButton";

			var lightBlackTextColor = (Color)Application.Current.Resources["LightBlackTextColor"];

			for (int row = 0; row < 6; row++)
				thisPresence.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			thisPresence.RowSpacing = 0d;

			// Contact header: name, call and e-mail buttons
			var contactLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(contactLayout, 0);
			contactLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasContact"));

			var roundedButtonStyle = new Style(typeof(RoundedButton));
			var disabledButtonTrigger = new Trigger(typeof(RoundedButton))
			{
				Property = VisualElement.IsEnabledProperty,
				Value = "False"
			};
			disabledButtonTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			roundedButtonStyle.Triggers.Add(disabledButtonTrigger);
			roundedButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
			roundedButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
			roundedButtonStyle.Setters.Add(new Setter { Property = RoundedButton.RadiusProperty, Value = new CornerRadius(5) });
			roundedButtonStyle.Setters.Add(new Setter { Property = RoundedButton.BackgroundColorProperty, Value = Color.FromHex("#f5f5f5") });
			roundedButtonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			roundedButtonStyle.Setters.Add(new Setter { Property = ContentButton.ClickedBackgroundColorProperty, Value = Color.LightGray });
			contactLayout.Resources.Add("roundedButton", roundedButtonStyle);

			var nameLabel = new Label
			{
				TextColor = lightBlackTextColor,
				FontAttributes = FontAttributes.Bold,
				FontSize = 17d,
				Margin = new Thickness(0, 0, 0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: "• {0}"));
			contactLayout.Children.Add(nameLabel);

			callButton.Style = roundedButtonStyle;
			callButton.SetBinding(ContentButton.CommandProperty, new Binding("CallContactCommand"));
			callButton.SetBinding(ContentButton.CommandParameterProperty, new Binding(".", source: callButton));
			var callIcon = new AwesomeLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "\uF095",
				TextColor = lightBlackTextColor,
				FontSize = 14d
			};
			callIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			callButton.SetValue(ContentView.ContentProperty, callIcon);
			contactLayout.Children.Add(callButton);

			var emailButton = new RoundedButton();
			emailButton.Style = roundedButtonStyle;
			emailButton.SetBinding(ContentButton.CommandProperty, new Binding("EmailContactCommand"));
			var emailIcon = new AwesomeLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "\uF0E0",
				TextColor = lightBlackTextColor,
				FontSize = 14d
			};
			emailIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			emailButton.SetValue(ContentView.ContentProperty, emailIcon);
			contactLayout.Children.Add(emailButton);
			thisPresence.Children.Add(contactLayout);

			// Attendance choices
			var attendancesLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 4d,
				Margin = new Thickness(0, 5, 0, 10)
			};
			Grid.SetRow(attendancesLayout, 1);
			attendancesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEditContactSpecificInfos"));
			attendancesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AttendancesChoices"));
			var attendanceTemplate = new DataTemplate();
			var attendanceTemplateLoader = new AttendanceTemplate();
			attendanceTemplateLoader.parentValues = new object[] { attendanceTemplate, attendancesLayout, thisPresence, this };
			attendanceTemplateLoader.root = this;
			((IDataTemplate)attendanceTemplate).LoadTemplate = attendanceTemplateLoader.LoadDataTemplate;
			attendancesLayout.SetValue(BindableLayout.ItemTemplateProperty, attendanceTemplate);
			thisPresence.Children.Add(attendancesLayout);

			// Penalty
			var penaltyLayout = new StackLayout
			{
				Spacing = 2d,
				Margin = new Thickness(0, 0, 0, 10)
			};
			Grid.SetRow(penaltyLayout, 2);
			penaltyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPenalty"));
			var penaltyLabel = new Label
			{
				TextColor = lightBlackTextColor,
				FontSize = 15d
			};
			var penaltiesText = new LocExtension { Dict = "Wording.Minutes", Assembly = "BatMobile", Text = "penalties" };
			penaltyLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)penaltiesText).ProvideValue(null));
			penaltyLayout.Children.Add(penaltyLabel);
			var penaltyEntry = new ExtendedEntry();
			penaltyEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			penaltyEntry.SetBinding(Entry.TextProperty, new Binding("Penalty"));
			penaltyEntry.SetValue(ExtendedEntry.BorderColorProperty, Color.Gray);
			penaltyEntry.SetValue(ExtendedEntry.FocusedColorProperty, Color.Gray);
			penaltyLayout.Children.Add(penaltyEntry);
			thisPresence.Children.Add(penaltyLayout);

			// Summoned to this meeting
			var summonedLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(summonedLayout, 3);
			summonedLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEditContactSpecificInfos"));
			var summonedCheckBox = new CheckBox { Margin = new Thickness(-5, 0, 0, 0) };
			summonedCheckBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			summonedCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSummoned"));
			var summonedCheckBoxLightTrigger = new DataTrigger(typeof(CheckBox))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			summonedCheckBoxLightTrigger.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.White });
			summonedCheckBox.Triggers.Add(summonedCheckBoxLightTrigger);
			summonedLayout.Children.Add(summonedCheckBox);

			var summonedButton = new ContentButton();
			summonedButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchIsSummonedCommand"));
			var summonedLabel = new Label
			{
				FontSize = 15d,
				TextColor = lightBlackTextColor,
				VerticalOptions = LayoutOptions.Center
			};
			var requestedText = new LocExtension { Dict = "Wording.Minutes", Assembly = "BatMobile", Text = "requested" };
			summonedLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)requestedText).ProvideValue(null));
			var summonedLabelLightTrigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			summonedLabelLightTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			summonedLabel.Triggers.Add(summonedLabelLightTrigger);
			summonedButton.SetValue(ContentView.ContentProperty, summonedLabel);
			summonedLayout.Children.Add(summonedButton);
			thisPresence.Children.Add(summonedLayout);

			// Summoned to the next meeting
			var nextSummonedLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(nextSummonedLayout, 4);
			nextSummonedLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEditContactSpecificInfos"));
			var nextSummonedCheckBox = new CheckBox { Margin = new Thickness(-5, 0, 0, 0) };
			nextSummonedCheckBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			nextSummonedCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSummonedToNext"));
			var nextSummonedCheckBoxLightTrigger = new DataTrigger(typeof(CheckBox))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			nextSummonedCheckBoxLightTrigger.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.White });
			nextSummonedCheckBox.Triggers.Add(nextSummonedCheckBoxLightTrigger);
			nextSummonedLayout.Children.Add(nextSummonedCheckBox);

			var nextSummonedButton = new ContentButton();
			nextSummonedButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchIsSummonedToNextCommand"));
			var nextSummonedLabel = new Label
			{
				FontSize = 15d,
				TextColor = lightBlackTextColor,
				VerticalOptions = LayoutOptions.Center
			};
			var nextMeetingRequestText = new LocExtension { Dict = "Wording.Minutes", Assembly = "BatMobile", Text = "nextMeetingRequest" };
			nextSummonedLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)nextMeetingRequestText).ProvideValue(null));
			var nextSummonedLabelLightTrigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			nextSummonedLabelLightTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			nextSummonedLabel.Triggers.Add(nextSummonedLabelLightTrigger);
			nextSummonedButton.SetValue(ContentView.ContentProperty, nextSummonedLabel);
			nextSummonedLayout.Children.Add(nextSummonedButton);

			var summonedTimeFrame = new Frame
			{
				Padding = new Thickness(3, 0),
				Margin = new Thickness(5, 0, 0, 0),
				CornerRadius = 3f,
				BackgroundColor = Color.White,
				BorderColor = Color.Gray,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = false
			};
			var nextDateTrigger = new MultiTrigger(typeof(Frame));
			nextDateTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("HasNextDate"), Value = "True" });
			nextDateTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsSummonedToNext"), Value = "True" });
			nextDateTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			summonedTimeFrame.Triggers.Add(nextDateTrigger);

			var summonedTimeLayout = new StackLayout
			{
				Spacing = 2d,
				Orientation = StackOrientation.Horizontal
			};
			var clockIcon = new AwesomeLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "\uF017",
				TextColor = lightBlackTextColor,
				FontSize = 12d
			};
			clockIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
			summonedTimeLayout.Children.Add(clockIcon);

			var summonedTimePicker = new TimePicker();
			summonedTimePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			summonedTimePicker.FontSize = 12d;
			summonedTimePicker.SetBinding(TimePicker.TimeProperty, new Binding("CustomSummonedTime"));
			var customTimeTrigger = new DataTrigger(typeof(TimePicker))
			{
				Binding = new Binding("HasCustomSummonedTime"),
				Value = "True"
			};
			customTimeTrigger.Setters.Add(new Setter { Property = TimePicker.TextColorProperty, Value = Application.Current.Resources["AppColor"] });
			summonedTimePicker.Triggers.Add(customTimeTrigger);
			summonedTimeLayout.Children.Add(summonedTimePicker);
			summonedTimeFrame.Content = summonedTimeLayout;
			nextSummonedLayout.Children.Add(summonedTimeFrame);
			thisPresence.Children.Add(nextSummonedLayout);

			// Diffusion of the minutes
			var diffusionLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(diffusionLayout, 5);
			var diffusionCheckBox = new CheckBox { Margin = new Thickness(-5, 0, 0, 0) };
			diffusionCheckBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDiffusionEnabled"));
			diffusionCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Diffusion"));
			var diffusionCheckBoxLightTrigger = new DataTrigger(typeof(CheckBox))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			diffusionCheckBoxLightTrigger.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.White });
			diffusionCheckBox.Triggers.Add(diffusionCheckBoxLightTrigger);
			var diffusionCheckBoxDisabledTrigger = new Trigger(typeof(CheckBox))
			{
				Property = VisualElement.IsEnabledProperty,
				Value = "False"
			};
			diffusionCheckBoxDisabledTrigger.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.DarkGray });
			diffusionCheckBox.Triggers.Add(diffusionCheckBoxDisabledTrigger);
			diffusionLayout.Children.Add(diffusionCheckBox);

			var diffusionButton = new ContentButton();
			diffusionButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchDiffusionCommand"));
			var diffusionLabel = new Label
			{
				FontSize = 15d,
				TextColor = lightBlackTextColor,
				VerticalOptions = LayoutOptions.Center
			};
			var transmitText = new LocExtension { Dict = "Wording.Minutes", Assembly = "BatMobile", Text = "transmit" };
			diffusionLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)transmitText).ProvideValue(null));
			var diffusionLabelLightTrigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("IsLight", source: this),
				Value = "True"
			};
			diffusionLabelLightTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			diffusionLabel.Triggers.Add(diffusionLabelLightTrigger);
			var diffusionLabelDisabledTrigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("IsDiffusionEnabled"),
				Value = "False"
			};
			diffusionLabelDisabledTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.DarkGray });
			diffusionLabel.Triggers.Add(diffusionLabelDisabledTrigger);
			diffusionButton.SetValue(ContentView.ContentProperty, diffusionLabel);
			diffusionLayout.Children.Add(diffusionButton);
			thisPresence.Children.Add(diffusionLayout);

			// Separator, hidden after the last contact
			var separator = new ContentView
			{
				HeightRequest = 1d,
				BackgroundColor = Color.LightGray,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 15, 0, 10)
			};
			Grid.SetRow(separator, 6);
			separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLast", converter: (IValueConverter)Application.Current.Resources["negateBooleanConverter"]));
			thisPresence.Children.Add(separator);

			SetValue(ContentView.ContentProperty, thisPresence);
		}
	}
}
