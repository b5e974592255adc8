/*
 * Builds the delay-settings popup for a minute note. It holds a bindable list of delay modes, a
 * drop-down of date suggestions, a reference-date button, an info line, and cancel and validate
 * buttons. Data and actions come from bindings to the popup's BindingContext: ModesList,
 * DatesSuggestions, EditableDelayReferenceDateString and the commands. The constructor runs
 * InitializeComponent, which builds the tree once and sets it as MainContent, and each mode item
 * is built by LoadModeItemTemplate with AddModeInfo.
 */
using BatMobile.SDK;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
    public partial class MinuteNoteDelaySettingsPopup : TemplatedPopupPage
    {
        public MinuteNoteDelaySettingsPopup()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SetValue(PopupTitleMarginProperty, new Thickness(0, 10, 0, 5));
            SetBinding(PopupTitleProperty, Loc("Wording.Minutes", "delayComputeSettings"));
            SetValue(ActionTypeProperty, TemplatedPopupActionType.None);

            var mainLayout = new StackLayout { Spacing = 10 };

            var settingsLayout = new StackLayout { Margin = new Thickness(0, 10, 30, 0) };

            var modesLayout = new StackLayout { Spacing = 16 };
            modesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ModesList");
            BindableLayout.SetItemTemplate(modesLayout, new DataTemplate(LoadModeItemTemplate));
            settingsLayout.Children.Add(modesLayout);

            var suggestionsButton = new DropDownButton { HorizontalOptions = LayoutOptions.End };
            suggestionsButton.SetBinding(DropDownButton.ItemsSourceProperty, "DatesSuggestions");
            suggestionsButton.SetValue(DropDownButton.PositionProperty, DropDownPosition.Bottom | DropDownPosition.Left | DropDownPosition.AlignEnd);
            suggestionsButton.SetValue(DropDownButton.ItemsHorizontalTextAlignmentProperty, TextAlignment.Start);
            suggestionsButton.SetValue(DropDownButton.MenuSeparatorsColorProperty, GetColor("LightBackgroundColor"));

            var suggestionsContent = new StackLayout
            {
                Padding = new Thickness(1),
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };

            var suggestionsIcon = new AwesomeLabel
            {
                FontSize = 13,
                Text = "\uF078",
                TextColor = GetColor("LightBlackTextColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            suggestionsIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            suggestionsContent.Children.Add(suggestionsIcon);

            var suggestionsLabel = new Label
            {
                FontSize = 13,
                TextColor = GetColor("LightBlackTextColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            suggestionsLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "datesSuggestions"));
            suggestionsContent.Children.Add(suggestionsLabel);

            suggestionsButton.SetValue(ContentView.ContentProperty, suggestionsContent);
            settingsLayout.Children.Add(suggestionsButton);

            var referenceDateButton = new RoundedButton
            {
                HeightRequest = 36,
                Margin = new Thickness(38, 0, 0, 0)
            };
            referenceDateButton.SetBinding(ContentButton.CommandProperty, "PickDelayReferenceDateCommand");
            referenceDateButton.SetValue(RoundedButton.BorderColorProperty, GetColor("LightBlackTextColor"));
            referenceDateButton.SetValue(ContentButton.ClickedBackgroundColorProperty, GetColor("LightBackgroundColor"));

            var referenceDateContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20
            };

            var calendarIcon = new AwesomeLabel
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = GetColor("LightBlackTextColor"),
                Text = "\uF073"
            };
            referenceDateContent.Children.Add(calendarIcon);

            var referenceDateLabel = new Label
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = GetColor("LightBlackTextColor")
            };
            referenceDateLabel.SetBinding(Label.TextProperty, "EditableDelayReferenceDateString");
            referenceDateContent.Children.Add(referenceDateLabel);

            referenceDateButton.SetValue(ContentView.ContentProperty, referenceDateContent);
            settingsLayout.Children.Add(referenceDateButton);

            mainLayout.Children.Add(settingsLayout);

            var infoGrid = new Grid
            {
                ColumnSpacing = 10,
                Margin = new Thickness(8, 0)
            };
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var infoIcon = new AwesomeLabel
            {
                Text = "\uF05A",
                TextColor = GetColor("LightBlackTextColor"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            infoIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            Grid.SetColumn(infoIcon, 0);
            infoGrid.Children.Add(infoIcon);

            var infoLabel = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Italic,
                TextColor = GetColor("LightBlackTextColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            infoLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "delayParametersInfo"));
            Grid.SetColumn(infoLabel, 1);
            infoGrid.Children.Add(infoLabel);

            mainLayout.Children.Add(infoGrid);

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };

            var cancelButton = new RoundedButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            cancelButton.SetValue(RoundedButton.PaddingProperty, new Thickness(25, 8, 25, 8));
            cancelButton.SetValue(RoundedButton.RadiusProperty, new CornerRadius(5));
            cancelButton.SetValue(ContentButton.ClickedTextColorProperty, GetColor("AppColorLum030"));
            cancelButton.SetValue(RoundedButton.BorderColorProperty, GetColor("AppColorLum030"));
            cancelButton.SetBinding(ContentButton.CommandProperty, "CancelCommand");
            cancelButton.SetValue(ContentButton.CommandParameterProperty, this);

            var cancelLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = GetColor("AppColorLum030"),
                FontSize = 16
            };
            cancelLabel.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "cancel"));
            cancelButton.SetValue(ContentView.ContentProperty, cancelLabel);
            buttonsLayout.Children.Add(cancelButton);

            var validateButton = new RoundedButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            validateButton.SetValue(ContentButton.ClickedOpacityProperty, 0.75);
            validateButton.SetValue(RoundedButton.RadiusProperty, new CornerRadius(5));
            validateButton.SetValue(RoundedButton.PaddingProperty, new Thickness(0, 8, 0, 8));
            validateButton.SetValue(RoundedButton.BackgroundColorProperty, GetColor("AppColorLum030"));
            validateButton.SetBinding(ContentButton.CommandProperty, "ValidateCommand");
            validateButton.SetValue(ContentButton.CommandParameterProperty, this);

            var validateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 18
            };
            validateLabel.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "validate"));
            validateButton.SetValue(ContentView.ContentProperty, validateLabel);
            buttonsLayout.Children.Add(validateButton);

            mainLayout.Children.Add(buttonsLayout);

            SetValue(MainContentProperty, mainLayout);
        }

        /// <summary>
        /// One delay mode: a radio mark, its label and what the mode gives for a task to do and a
        /// task done; a tap sends the item to SelectedModeCommand (as MinuteNoteDelaySettingsPopup.xaml).
        /// </summary>
        private object LoadModeItemTemplate()
        {
            // Three columns: the radio mark, then the bullet or bold label, then the text. The
            // label spans columns 1 to 2 on row 0, and rows 1 and 2 hold the two info lines.
            var grid = new Grid { RowSpacing = 2 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Input-transparent so a tap reaches the enclosing ContentButton; the checked state
            // only follows the item's IsSelected.
            var radio = new BatMobile.SDK.Controls.Buttons.ExtendedRadioButton { RadioColor = GetColor("AppColor"), InputTransparent = true };
            radio.SetBinding(RadioButton.IsCheckedProperty, "IsSelected");
            grid.Children.Add(radio, 0, 0);

            var label = new Label { TextColor = GetColor("LightBlackTextColor"), FontSize = 16, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, "Label");
            grid.Children.Add(label, 1, 3, 0, 1);

            AddModeInfo(grid, 1, "delayComputationTaskToDo", "TaskToDoInfo");
            AddModeInfo(grid, 2, "delayComputationTaskDone", "TaskDoneInfo");

            var button = new ContentButton { Content = grid };
            // An item's BindingContext is its mode, so the command is read from the popup's own
            // BindingContext through source: this. The "." binding then passes the mode item
            // itself as the parameter.
            button.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.SelectedModeCommand", source: this));
            button.SetBinding(ContentButton.CommandParameterProperty, ".");
            return button;
        }

        /// <summary>
        /// Fills one info row with a small circle bullet in column 1 and, in column 2, localized
        /// wording, a localized colon and the item's value at infoPath in gray.
        /// </summary>
        private static void AddModeInfo(Grid grid, int row, string wordingKey, string infoPath)
        {
            grid.Children.Add(new AwesomeLabel { Text = "\uf111", TextColor = GetColor("LightBlackTextColor"), FontSize = 5, AwesomeType = FontAwesomeTypes.Regular, Padding = new Thickness(0, 6, 0, 0), VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center }, 1, row);
            var wording = new Span { TextColor = GetColor("LightBlackTextColor") };
            wording.SetBinding(Span.TextProperty, Loc("Wording.Minutes", wordingKey));
            var colon = new Span { TextColor = GetColor("LightBlackTextColor") };
            colon.SetBinding(Span.TextProperty, Loc("Wording.Skeleton", "colon"));
            var info = new Span { TextColor = Color.Gray };
            info.SetBinding(Span.TextProperty, infoPath);
            var text = new FormattedString();
            text.Spans.Add(wording);
            text.Spans.Add(colon);
            text.Spans.Add(info);
            grid.Children.Add(new Label { FontSize = 12, FontAttributes = FontAttributes.Italic, VerticalTextAlignment = TextAlignment.Start, FormattedText = text }, 2, row);
        }

        private static BindingBase Loc(string dict, string text)
        {
            var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private static Color GetColor(string key)
        {
            // Throws if the key is missing from the application resources or its value is not a
            // Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
