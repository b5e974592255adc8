/*
 * Builds the meeting information page: InitializeComponent either hands off to runtime XAML
 * loading or constructs the styles, toolbar and four bound cards directly. Controls bind to the
 * binding context, are editable only while CanProfileEdit holds, and back navigation is checked
 * while HasChanged is true.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Buttons;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Reunion
{
	public partial class ReunionInfosPage : global::BatMobile.Skeleton.Framework.PageSkeleton
	{
		
		/// <summary>
		/// The page's resources are assigned before any style is built, so later FindStaticResource
		/// calls for "title" or "fieldLabel" find the page's own styles.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent() {
			if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
				var resourceLocator = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(global::BatMobile.Site.CompteRendu.Views.Reunion.ReunionInfosPage).Assembly.GetName(), ResourcePath = "Site/CompteRendu/Views/Reunion/Informations/ReunionInfosPage.xaml", Instance = this };
				if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(resourceLocator)) {
					__InitComponentRuntime();
					return;
				}
			}
			if ((object)global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null) {
				__InitComponentRuntime();
				return;
			}

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("thisPage", this);
			if (StyleId == null) StyleId = "thisPage";

			var timePicker = new TimePicker();
			nameScope.RegisterName("nextTimePicker", timePicker);
			if (timePicker.StyleId == null) timePicker.StyleId = "nextTimePicker";

			thisPage = this;
			nextTimePicker = timePicker;

			// Resources
			var resources = new ResourceDictionary();
			Resources = resources;

			var labelBaseStyle = new Style(typeof(Label)) {
				Setters = {
					new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("LightBlackTextColor") },
				},
			};
			resources.Add("labelBaseStyle", labelBaseStyle);

			var titleStyle = new Style(typeof(Label)) {
				BasedOn = labelBaseStyle,
				Setters = {
					new Setter { Property = Label.FontSizeProperty, Value = 20d },
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
				},
			};
			resources.Add("title", titleStyle);

			var fieldLabelStyle = new Style(typeof(Label)) {
				BasedOn = labelBaseStyle,
				Setters = {
					new Setter { Property = Label.FontSizeProperty, Value = 16d },
					new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 3) },
				},
			};
			resources.Add("fieldLabel", fieldLabelStyle);

			var entryStyle = new Style(typeof(ExtendedEntry)) {
				Setters = {
					new Setter { Property = ExtendedEntry.BorderColorProperty, Value = Color.Gray },
					new Setter { Property = ExtendedEntry.FocusedColorProperty, Value = Color.Gray },
					new Setter { Property = ExtendedEntry.BorderWidthProperty, Value = 1.2 },
					new Setter { Property = Entry.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
				},
			};
			resources.Add(entryStyle);

			// Page trigger
			Triggers.Add(new DataTrigger(typeof(PageSkeleton)) {
				Binding = new Binding("HasChanged"),
				Value = "True",
				Setters = {
					new Setter { Property = PageSkeleton.NavigationBackActionProperty, Value = NavigationBackAction.Check },
				},
			});

			// Toolbar
			var cancelItem = new SkeletonToolBarItem();
			cancelItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.CancelCommand", source: this));
			cancelItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0E2");
			cancelItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Loc("Wording.Skeleton", "cancel"));
			cancelItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Remove);
			cancelItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			ToolBarItemsSecondary.Add(cancelItem);

			Resources = resources;

			var mainLayout = new StackLayout { Padding = new Thickness(10), Spacing = 14 };

			// Report title
			var reportTitleEntry = new ExtendedEntry();
			reportTitleEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			reportTitleEntry.SetBinding(Entry.TextProperty, new Binding("ReportTitle"));

			var reportTitleError = new Label {
				TextColor = Color.Red,
				FontAttributes = FontAttributes.Italic,
				Margin = new Thickness(0, -5, 0, 0),
			};
			reportTitleError.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "minuteNameCannotBeEmpty"));
			reportTitleError.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReportTitleValid", converter: (IValueConverter)FindStaticResource("negateBooleanConverter")));

			mainLayout.Children.Add(CreateCard(new StackLayout {
				Spacing = 10,
				Children = {
					CreateLabel("title", "Wording.Minutes", "minuteName"),
					reportTitleEntry,
					reportTitleError,
				},
			}));

			// Today's meeting
			var reportNumberLabel = CreateLabel("fieldLabel", "Wording.Minutes", "reportNumber");
			Grid.SetColumn(reportNumberLabel, 0);
			Grid.SetRow(reportNumberLabel, 0);

			var reportNumberEntry = new NumericExtendedEntry();
			reportNumberEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			Grid.SetColumn(reportNumberEntry, 0);
			Grid.SetRow(reportNumberEntry, 1);
			reportNumberEntry.SetValue(NumericExtendedEntry.DecimalNumberProperty, new int?(0));
			reportNumberEntry.SetBinding(Entry.TextProperty, new Binding("ReportNumber"));

			var dateLabel = CreateLabel("fieldLabel", "Wording.Business", "date");
			Grid.SetColumn(dateLabel, 1);
			Grid.SetRow(dateLabel, 0);

			var datePicker = new DatePickerButton();
			datePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			Grid.SetColumn(datePicker, 1);
			Grid.SetRow(datePicker, 1);
			datePicker.HorizontalOptions = LayoutOptions.Fill;
			datePicker.SetValue(DatePickerButton.CanResetProperty, false);
			datePicker.SetValue(DatePickerButton.DefaultValueProperty, global::BatMobile.Skeleton.ApplicationServices.NO_DATE_SELECTED_NULLABLE);
			datePicker.SetBinding(DatePickerButton.SelectedDateProperty, new Binding("Date", BindingMode.TwoWay));
			datePicker.SetValue(DatePickerButton.DisplayCalendarIconProperty, true);
			datePicker.TextColor = (Color)FindStaticResource("LightBlackTextColor");
			datePicker.SetValue(DatePickerButton.ButtonBackgroundColorProperty, Color.White);

			var reportGrid = new Grid {
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"),
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"),
				ColumnSpacing = 16,
				RowSpacing = 0,
				Margin = new Thickness(0, 0, 0, 16),
			};
			reportGrid.Children.Add(reportNumberLabel);
			reportGrid.Children.Add(reportNumberEntry);
			reportGrid.Children.Add(dateLabel);
			reportGrid.Children.Add(datePicker);

			mainLayout.Children.Add(CreateCard(new StackLayout {
				Spacing = 10,
				Children = {
					CreateLabel("title", "Wording.Minutes", "todaysMeeting"),
					reportGrid,
				},
			}));

			// Next meeting
			var nextDateLabel = CreateLabel("fieldLabel", "Wording.Business", "date");
			Grid.SetColumn(nextDateLabel, 0);
			Grid.SetRow(nextDateLabel, 0);

			var nextDatePicker = new DatePickerButton();
			nextDatePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			Grid.SetColumn(nextDatePicker, 0);
			Grid.SetRow(nextDatePicker, 1);
			nextDatePicker.HorizontalOptions = LayoutOptions.Fill;
			nextDatePicker.SetValue(DatePickerButton.CanResetProperty, true);
			nextDatePicker.SetValue(DatePickerButton.DisplayCalendarIconProperty, true);
			nextDatePicker.SetBinding(DatePickerButton.SelectedDateProperty, new Binding("NextDateTime", BindingMode.TwoWay));
			nextDatePicker.TextColor = (Color)FindStaticResource("LightBlackTextColor");
			nextDatePicker.SetValue(DatePickerButton.ButtonBackgroundColorProperty, Color.White);

			var hourLabel = new Label();
			Grid.SetColumn(hourLabel, 1);
			Grid.SetRow(hourLabel, 0);
			hourLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNextDate"));
			hourLabel.Style = (Style)FindStaticResource("fieldLabel");
			hourLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "hour"));

			var timeFrame = new Frame {
				Padding = new Thickness(3, 0),
				CornerRadius = 3f,
				BackgroundColor = Color.White,
				BorderColor = Color.Gray,
			};
			Grid.SetColumn(timeFrame, 1);
			Grid.SetRow(timeFrame, 1);
			timeFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNextDate"));
			timeFrame.Triggers.Add(new DataTrigger(typeof(Frame)) {
				Binding = new Binding("IsEnabled", source: timePicker),
				Value = "False",
				Setters = {
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#F0F0F0") },
				},
			});

			timePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			timePicker.TextColor = (Color)FindStaticResource("LightBlackTextColor");
			timePicker.SetBinding(TimePicker.TimeProperty, new Binding("NextTime"));
			timeFrame.Content = timePicker;

			var nextMeetingGrid = new Grid {
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("3*,2*"),
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"),
				ColumnSpacing = 16,
				RowSpacing = 0,
			};
			nextMeetingGrid.Children.Add(nextDateLabel);
			nextMeetingGrid.Children.Add(nextDatePicker);
			nextMeetingGrid.Children.Add(hourLabel);
			nextMeetingGrid.Children.Add(timeFrame);

			var nextLocationEntry = new ExtendedEntry();
			nextLocationEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			nextLocationEntry.SetBinding(Entry.TextProperty, new Binding("NextLocation"));

			var agendaEntry = new MultilineEntry();
			agendaEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			agendaEntry.SetValue(MultilineEntry.PlaceholderProperty, "...");
			agendaEntry.TextColor = (Color)FindStaticResource("LightBlackTextColor");
			agendaEntry.SetBinding(MultilineEntry.TextProperty, new Binding("Agenda"));

			mainLayout.Children.Add(CreateCard(new StackLayout {
				Spacing = 10,
				Children = {
					CreateLabel("title", "Wording.Minutes", "nextMeeting"),
					nextMeetingGrid,
					new StackLayout {
						Spacing = 0,
						Children = {
							CreateLabel("fieldLabel", "Wording.Minutes", "place"),
							nextLocationEntry,
						},
					},
					new StackLayout {
						Spacing = 0,
						Margin = new Thickness(0, 0, 0, 16),
						Children = {
							CreateLabel("fieldLabel", "Wording.Minutes", "agenda"),
							agendaEntry,
						},
					},
				},
			}));

			// Acceptance period
			var daysDeadlineEntry = new NumericExtendedEntry();
			daysDeadlineEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanProfileEdit"));
			daysDeadlineEntry.WidthRequest = 50d;
			daysDeadlineEntry.HorizontalTextAlignment = TextAlignment.Center;
			daysDeadlineEntry.SetValue(NumericExtendedEntry.DecimalNumberProperty, new int?(0));
			daysDeadlineEntry.SetBinding(Entry.TextProperty, new Binding("DaysDeadline"));

			var daysLabel = new Label { Style = (Style)FindStaticResource("fieldLabel"), VerticalOptions = LayoutOptions.Center };
			daysLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "days"));

			mainLayout.Children.Add(CreateCard(new StackLayout {
				Spacing = 10,
				Children = {
					CreateLabel("title", "Wording.Minutes", "acceptancePeriod"),
					new StackLayout {
						Orientation = StackOrientation.Horizontal,
						Children = {
							daysDeadlineEntry,
							daysLabel,
						},
					},
				},
			}));

			Content = new ScrollView { Content = mainLayout };
		}

		private ReunionInfosPage thisPage;
		private TimePicker nextTimePicker;

		private void __InitComponentRuntime() {
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ReunionInfosPage));
			// The runtime path skips the direct field assignments, so the named fields are looked
			// up after loading.
			thisPage = this.FindByName<ReunionInfosPage>("thisPage");
			nextTimePicker = this.FindByName<TimePicker>("nextTimePicker");
		}

		private Frame CreateCard(StackLayout content)
		{
			return new Frame {
				Padding = new Thickness(10),
				BackgroundColor = Color.White,
				CornerRadius = 5f,
				Content = content,
			};
		}

		private Label CreateLabel(string styleKey, string dict, string text)
		{
			var label = new Label { Style = (Style)FindStaticResource(styleKey) };
			label.SetBinding(Label.TextProperty, Loc(dict, text));
			return label;
		}

		private static BindingBase Loc(string dict, string text)
		{
			var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider());
		}

		private object FindStaticResource(string key)
		{
			object value;
			// Page resources are searched before the application's, so a page key hides an
			// application key of the same name; a key found in neither throws.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException("StaticResource not found for key " + key);
		}
	}
}
