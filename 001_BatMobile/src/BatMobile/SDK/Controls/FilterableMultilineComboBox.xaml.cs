/*
 * Builds the control's visual tree in code, all bound by name to this control's properties and
 * commands: an auto-sizing editor two-way bound to Text beside clear, filter and toggle buttons,
 * over a frame shown while IsExpanded that lists InternalItems or a no-suggestion label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Loc;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterableMultilineComboBox : FilterableComboBoxBase
    {
        private FilterableMultilineComboBox _cb;
        private ExtendedListView ExpandedList;
        private Grid grid;
        private ExtendedEditor MainEntry;
        private AwesomeLabel ClearButton;
        private AwesomeLabel FilterButton;
        private AwesomeLabel ListToggleButton;

        public FilterableMultilineComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MainEntry is null until InitializeComponent has run, so this must only be called after
        /// construction.
        /// </summary>
        internal void InitControl()
        {
            MainEntry.Text = Text;
        }

        private void InitializeComponent()
        {
            _cb = this;

            var buttonStyle = new Style(typeof(ContentButton));
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 40d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 49d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumHeightRequestProperty, Value = 49d });
            buttonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });

            var iconStyle = new Style(typeof(AwesomeLabel));
            iconStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            iconStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            iconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            iconStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            iconStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)) });

            var resources = new ResourceDictionary();
            resources.Add(buttonStyle);
            resources.Add(iconStyle);
            Resources = resources;

            var root = new Grid
            {
                RowSpacing = -6,
                Margin = new Thickness(0, 0, 0, 6)
            };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var expansionFrame = new Frame
            {
                Padding = new Thickness(0, 6, 0, 0),
                CornerRadius = 3,
                BackgroundColor = Color.FromHex("#FAFAFA"),
                BorderColor = Color.Gray
            };
            Grid.SetRow(expansionFrame, 1);
            expansionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpanded", source: this));

            var expansionStack = new StackLayout { Spacing = 0 };

            ExpandedList = new ExtendedListView
            {
                BackgroundColor = Color.Transparent,
                RowHeight = 30,
                SeparatorColor = Color.LightGray,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = CreateExpandedListItemTemplate()
            };
            ExpandedList.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAnyInternalItem", source: this));
            ExpandedList.SetBinding(ListView.ItemsSourceProperty, new Binding("InternalItems", source: this));
            ExpandedList.SetBinding(ExtendedListView.MaxHeightProperty, new Binding("ExpansionHeight", source: this));
            expansionStack.Children.Add(ExpandedList);

            var noSuggestionLabel = new Label
            {
                HeightRequest = 24,
                FontAttributes = FontAttributes.Italic,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Gray,
                Margin = new Thickness(10, 6, 0, 0)
            };
            noSuggestionLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasAnyInternalItem",
                    converter: (IValueConverter)Application.Current.Resources["negateBooleanConverter"],
                    source: this));
            var noSuggestionText = new LocExtension
            {
                Dict = "Wording.Skeleton",
                Assembly = "BatMobile",
                Text = "noSuggestion"
            };
            noSuggestionLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)noSuggestionText).ProvideValue(null));
            expansionStack.Children.Add(noSuggestionLabel);

            expansionFrame.Content = expansionStack;
            root.Children.Add(expansionFrame);

            var mainFrame = new Frame
            {
                Padding = new Thickness(3, 0),
                CornerRadius = 3,
                BackgroundColor = Color.White,
                BorderColor = Color.Gray
            };
            var disabledFrameTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsEnabled", source: this),
                Value = "False"
            };
            disabledFrameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#EFEFEF") });
            mainFrame.Triggers.Add(disabledFrameTrigger);

            grid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            MainEntry = new ExtendedEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(MainEntry, 0);
            MainEntry.SetValue(ExtendedEditor.MaxHeightProperty, 150d);
            MainEntry.SetValue(ExtendedEditor.PaddingProperty, new Thickness(0, 2));
            MainEntry.SetValue(ExtendedEditor.BorderWidthProperty, 0d);
            MainEntry.SetValue(ExtendedEditor.BackColorProperty, Color.Transparent);
            MainEntry.SetBinding(Editor.TextProperty, new Binding("Text", BindingMode.TwoWay, source: this));
            MainEntry.SetBinding(Editor.TextColorProperty, new Binding("TextColor", source: this));
            MainEntry.SetBinding(Editor.PlaceholderProperty, new Binding("Placeholder", source: this));
            MainEntry.SetBinding(Editor.FontAttributesProperty, new Binding("TextStyle", source: this));
            MainEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
            MainEntry.SetBinding(ExtendedEditor.LineBreaksDisabledProperty, new Binding("LineBreaksDisabled", source: this));

            var readOnlyTrigger = new DataTrigger(typeof(ExtendedEditor))
            {
                Binding = new Binding("IsEditable", source: this),
                Value = "False"
            };
            readOnlyTrigger.Setters.Add(new Setter { Property = InputView.IsReadOnlyProperty, Value = true });
            MainEntry.Triggers.Add(readOnlyTrigger);

            var disabledEntryTrigger = new DataTrigger(typeof(ExtendedEditor))
            {
                Binding = new Binding("IsEnabled", source: this),
                Value = "False"
            };
            disabledEntryTrigger.Setters.Add(new Setter { Property = ExtendedEditor.MaxHeightProperty, Value = 0d });
            MainEntry.Triggers.Add(disabledEntryTrigger);

            grid.Children.Add(MainEntry);

            var clearContentButton = new ContentButton();
            Grid.SetColumn(clearContentButton, 1);
            clearContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsClearButtonVisible", source: this));
            clearContentButton.SetBinding(ContentButton.CommandProperty, new Binding("ClearCommand", source: this));
            clearContentButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
            ClearButton = new AwesomeLabel { Text = "\uF00D" };
            ClearButton.SetBinding(Label.TextColorProperty, new Binding("ClearIconColor", source: this));
            clearContentButton.Content = ClearButton;
            grid.Children.Add(clearContentButton);

            var filterContentButton = new ContentButton();
            Grid.SetColumn(filterContentButton, 2);
            filterContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFilterButtonVisible", source: this));
            filterContentButton.SetBinding(ContentButton.CommandProperty, new Binding("FilterCommand", source: this));
            filterContentButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: this));
            FilterButton = new AwesomeLabel { Text = "\uF002" };
            FilterButton.SetBinding(Label.TextColorProperty, new Binding("FilterIconColor", source: this));
            filterContentButton.Content = FilterButton;
            grid.Children.Add(filterContentButton);

            var toggleContentButton = new ContentButton();
            Grid.SetColumn(toggleContentButton, 3);
            toggleContentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: this));
            toggleContentButton.SetBinding(ContentButton.CommandProperty, new Binding("ListToggleCommand", source: this));
            ListToggleButton = new AwesomeLabel { Text = "\uF078" };
            ListToggleButton.SetBinding(Label.TextColorProperty, new Binding("ToggleIconColor", source: this));

            var expandBehavior = new DataChangedBehavior();
            expandBehavior.SetBinding(DataChangedBehavior.BindingProperty, new Binding("IsExpanded", source: this));
            expandBehavior.ComparisonCondition = ComparisonCondition.Equal;
            expandBehavior.SetValue(DataChangedBehavior.ValueProperty, "True");
            var expandRotation = new RotateAction();
            expandRotation.SetValue(RotateAction.RotationProperty, 180d);
            expandRotation.SetValue(AnimationBase.DurationProperty, 150);
            ((BindableObjectCollection)expandBehavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(expandRotation);
            ListToggleButton.Behaviors.Add(expandBehavior);

            var collapseBehavior = new DataChangedBehavior();
            collapseBehavior.SetBinding(DataChangedBehavior.BindingProperty, new Binding("IsExpanded", source: this));
            collapseBehavior.ComparisonCondition = ComparisonCondition.Equal;
            collapseBehavior.SetValue(DataChangedBehavior.ValueProperty, "False");
            var collapseRotation = new RotateAction();
            collapseRotation.SetValue(RotateAction.RotationProperty, 0d);
            collapseRotation.SetValue(AnimationBase.DurationProperty, 150);
            ((BindableObjectCollection)collapseBehavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(collapseRotation);
            ListToggleButton.Behaviors.Add(collapseBehavior);

            toggleContentButton.Content = ListToggleButton;
            grid.Children.Add(toggleContentButton);

            mainFrame.Content = grid;
            root.Children.Add(mainFrame);

            Content = root;
        }
    }
}
