/*
 * Builds the combo box's view in code: an input row with an entry and clear, filter and toggle
 * buttons, above a suggestion list shown while IsExpanded is true. Children bind to this control's
 * own properties, so state lives in the base class and the view only reflects it.
 */
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
	public partial class FilterableComboBox : FilterableComboBoxBase
	{
		private FilterableComboBox _cb;
		private ExtendedListView ExpandedList;
		private RectangularEntry MainEntry;
		private AwesomeLabel ClearButton;
		private AwesomeLabel FilterButton;
		private AwesomeLabel ListToggleButton;

		private void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				new Style(typeof(ContentButton))
				{
					Setters =
					{
						new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d },
						new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 40d },
						new Setter { Property = VisualElement.HeightRequestProperty, Value = 46d },
						new Setter { Property = VisualElement.MinimumHeightRequestProperty, Value = 46d }
					}
				},
				new Style(typeof(AwesomeLabel))
				{
					Setters =
					{
						new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
						new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
						new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
						new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
						new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)) }
					}
				}
			};

			var negateBooleanConverter = (IValueConverter)Application.Current.Resources["negateBooleanConverter"];

			var grid = new Grid
			{
				RowSpacing = -6d,
				Margin = new Thickness(0, 0, 0, 6),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			// Suggestions area
			var expansionFrame = new Frame
			{
				Padding = new Thickness(0, 6, 0, 0),
				CornerRadius = 3f,
				BackgroundColor = Color.FromHex("#FAFAFA"),
				BorderColor = Color.Gray
			};
			Grid.SetRow(expansionFrame, 1);
			expansionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpanded", source: this));

			var expansionStack = new StackLayout { Spacing = 0d };

			ExpandedList = new ExtendedListView();
			ExpandedList.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAnyInternalItem", source: this));
			ExpandedList.SetBinding(ListView.ItemsSourceProperty, new Binding("InternalItems", source: this));
			ExpandedList.SetBinding(ExtendedListView.MaxHeightProperty, new Binding("ExpansionHeight", source: this));
			ExpandedList.BackgroundColor = Color.Transparent;
			ExpandedList.RowHeight = 30;
			ExpandedList.SeparatorColor = Color.LightGray;
			ExpandedList.SeparatorVisibility = SeparatorVisibility.Default;
			ExpandedList.ItemTemplate = LoadDataTemplate();
			expansionStack.Children.Add(ExpandedList);

			var noSuggestionLabel = new Label();
			noSuggestionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAnyInternalItem", converter: negateBooleanConverter, source: this));
			noSuggestionLabel.HeightRequest = 24d;
			noSuggestionLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new LocExtension
			{
				Dict = "Wording.Skeleton",
				Assembly = "BatMobile",
				Text = "noSuggestion"
			}).ProvideValue(null));
			noSuggestionLabel.FontAttributes = FontAttributes.Italic;
			noSuggestionLabel.FontSize = 12d;
			noSuggestionLabel.VerticalOptions = LayoutOptions.Center;
			noSuggestionLabel.HorizontalOptions = LayoutOptions.Start;
			noSuggestionLabel.TextColor = Color.Gray;
			noSuggestionLabel.Margin = new Thickness(10, 6, 0, 0);
			expansionStack.Children.Add(noSuggestionLabel);

			expansionFrame.Content = expansionStack;
			grid.Children.Add(expansionFrame);

			// Input area
			var inputFrame = new Frame
			{
				Padding = new Thickness(3, 2),
				CornerRadius = 3f,
				BackgroundColor = Color.White,
				BorderColor = Color.Gray
			};
			inputFrame.Triggers.Add(new DataTrigger(typeof(Frame))
			{
				Binding = new Binding("IsEnabled", source: this),
				Value = "False",
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#EFEFEF") }
				}
			});

			var inputStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0d,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var entryLayout = new AbsoluteLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

			MainEntry = new RectangularEntry();
			MainEntry.SetBinding(Entry.TextProperty, new Binding("Text", BindingMode.TwoWay, source: this));
			MainEntry.SetBinding(Entry.TextColorProperty, new Binding("TextColor", source: this));
			MainEntry.SetBinding(Entry.PlaceholderProperty, new Binding("Placeholder", source: this));
			MainEntry.SetBinding(Entry.FontAttributesProperty, new Binding("TextStyle", source: this));
			MainEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
			MainEntry.SetBinding(RectangularEntry.IsEditableProperty, new Binding("IsEditable", source: this));
			MainEntry.Completed += MainEntry_Completed;
			MainEntry.BackgroundColor = Color.Transparent;
			AbsoluteLayout.SetLayoutFlags(MainEntry, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(MainEntry, new Rectangle(0, 0.5, 1, 1));
			MainEntry.Triggers.Add(new DataTrigger(typeof(RectangularEntry))
			{
				Binding = new Binding("IsEditable", source: this),
				Value = "True",
				Setters =
				{
					new Setter { Property = Entry.ReturnTypeProperty, Value = new Binding("EntryReturnType", source: this) }
				}
			});
			MainEntry.Triggers.Add(new DataTrigger(typeof(RectangularEntry))
			{
				Binding = new Binding("IsEditable", source: this),
				Value = "False",
				Setters =
				{
					new Setter { Property = Entry.ReturnTypeProperty, Value = ReturnType.Search }
				}
			});
			entryLayout.Children.Add(MainEntry);

			var inputOverlay = new BoxView();
			inputOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("EntryEnabled", converter: negateBooleanConverter, source: this));
			AbsoluteLayout.SetLayoutFlags(inputOverlay, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(inputOverlay, new Rectangle(0, 0, 1, 1));
			var inputTap = new TapGestureRecognizer();
			inputTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InputTapCommand", source: this));
			inputOverlay.GestureRecognizers.Add(inputTap);
			entryLayout.Children.Add(inputOverlay);

			inputStack.Children.Add(entryLayout);

			var clearContentButton = new ContentButton();
			clearContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsClearButtonVisible", source: this));
			clearContentButton.SetBinding(ContentButton.CommandProperty, new Binding("ClearCommand", source: this));
			clearContentButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
			ClearButton = new AwesomeLabel();
			ClearButton.SetBinding(Label.TextColorProperty, new Binding("ClearIconColor", source: this));
			ClearButton.Text = "\uF00D";
			clearContentButton.Content = ClearButton;
			inputStack.Children.Add(clearContentButton);

			var filterContentButton = new ContentButton();
			filterContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFilterButtonVisible", source: this));
			filterContentButton.SetBinding(ContentButton.CommandProperty, new Binding("FilterCommand", source: this));
			filterContentButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
			FilterButton = new AwesomeLabel();
			FilterButton.SetBinding(Label.TextColorProperty, new Binding("FilterIconColor", source: this));
			FilterButton.Text = "\uF002";
			filterContentButton.Content = FilterButton;
			inputStack.Children.Add(filterContentButton);

			var toggleContentButton = new ContentButton();
			toggleContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: this));
			toggleContentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ToggleBackgroundColor", source: this));
			toggleContentButton.SetBinding(ContentButton.CommandProperty, new Binding("ListToggleCommand", source: this));
			ListToggleButton = new AwesomeLabel();
			ListToggleButton.SetBinding(Label.TextColorProperty, new Binding("ToggleIconColor", source: this));
			ListToggleButton.Text = "\uF078";
			ListToggleButton.Behaviors.Add(CreateRotationBehavior("True", 180d));
			ListToggleButton.Behaviors.Add(CreateRotationBehavior("False", 0d));
			toggleContentButton.Content = ListToggleButton;
			inputStack.Children.Add(toggleContentButton);

			inputFrame.Content = inputStack;
			grid.Children.Add(inputFrame);

			Content = grid;

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			void Register(string name, Element element)
			{
				nameScope.RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}
			Register("_cb", this);
			Register("ExpandedList", ExpandedList);
			Register("MainEntry", MainEntry);
			Register("ClearButton", ClearButton);
			Register("FilterButton", FilterButton);
			Register("ListToggleButton", ListToggleButton);
			_cb = this;
		}

		/// <summary>
		/// Makes a behavior that rotates the toggle icon to the given angle, over a duration of
		/// 150, whenever IsExpanded equals expandedValue. One behavior is added for each state.
		/// </summary>
		private DataChangedBehavior CreateRotationBehavior(string expandedValue, double rotation)
		{
			var behavior = new DataChangedBehavior();
			behavior.SetBinding(DataChangedBehavior.BindingProperty, new Binding("IsExpanded", source: this));
			behavior.ComparisonCondition = ComparisonCondition.Equal;
			behavior.SetValue(DataChangedBehavior.ValueProperty, expandedValue);

			var rotateAction = new RotateAction();
			rotateAction.SetValue(RotateAction.RotationProperty, rotation);
			rotateAction.SetValue(AnimationBase.DurationProperty, 150);
			((BindableObjectCollection)behavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(rotateAction);

			return behavior;
		}
	}
}
