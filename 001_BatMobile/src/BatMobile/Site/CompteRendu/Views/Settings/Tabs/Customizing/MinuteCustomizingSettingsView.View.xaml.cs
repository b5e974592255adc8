/*
 * Builds the minutes settings view in code: label and button styles go into Resources first, then
 * a scrolling stack of white frames holds the template picker, delay modes, new-item colours and
 * penalties, each bound to the binding context by path. The three lists fill through
 * bindable-layout item templates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    public partial class MinuteCustomizingSettingsView : ContentView
    {
        /// <summary>
        /// The view registers itself as "this" in its name scope before any child is created.
        /// </summary>
        private void InitializeComponent()
        {
            @this = this;
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("this", this);

            var resources = new ResourceDictionary();
            Resources = resources;

            var baseLabel = new Style(typeof(Label));
            baseLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Application.Current.Resources["LightBlackTextColor"] });
            resources.Add("baseLabel", baseLabel);

            var sectionTitle = new Style(typeof(Label)) { BasedOn = baseLabel };
            sectionTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            sectionTitle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            sectionTitle.Setters.Add(new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase });
            resources.Add("sectionTitle", sectionTitle);

            var subSectionTitle = new Style(typeof(Label)) { BasedOn = baseLabel };
            subSectionTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            subSectionTitle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("subSectionTitle", subSectionTitle);

            var subSectionInfo = new Style(typeof(Label)) { BasedOn = baseLabel };
            subSectionInfo.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            subSectionInfo.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
            subSectionInfo.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = LighterColor("LightBlackTextColor") });
            resources.Add("subSectionInfo", subSectionInfo);

            var radioButton = new Style(typeof(RoundedButton));
            radioButton.Setters.Add(new Setter { Property = RoundedButton.PaddingProperty, Value = new Thickness(12, 4) });
            radioButton.Setters.Add(new Setter { Property = RoundedButton.RadiusProperty, Value = new CornerRadius(10) });
            radioButton.Setters.Add(new Setter { Property = RoundedButton.BorderColorProperty, Value = LighterColor("AppColor") });
            radioButton.Setters.Add(new Setter { Property = ContentButton.CommandProperty, Value = new Binding("SelectDateModeCommand") });
            resources.Add("radioButton", radioButton);

            var radioButtonLabel = new Style(typeof(Label)) { BasedOn = baseLabel };
            radioButtonLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            radioButtonLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("radioButtonLabel", radioButtonLabel);

            var actionButton = new Style(typeof(RoundedButton));
            actionButton.Setters.Add(new Setter { Property = ContentButton.ClickedBackgroundColorProperty, Value = Color.White });
            actionButton.Setters.Add(new Setter { Property = RoundedButton.RadiusProperty, Value = new CornerRadius(5) });
            actionButton.Setters.Add(new Setter { Property = RoundedButton.PaddingProperty, Value = new Thickness(10) });
            actionButton.Setters.Add(new Setter { Property = ContentButton.CommandProperty, Value = new Binding("SetAllDatesModeCommand") });
            resources.Add("actionButton", actionButton);

            var actionButtonLabel = new Style(typeof(Label)) { BasedOn = baseLabel };
            actionButtonLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("actionButtonLabel", actionButtonLabel);

            var actionButtonIcon = new Style(typeof(AwesomeLabel)) { BasedOn = baseLabel };
            actionButtonIcon.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            actionButtonIcon.Setters.Add(new Setter { Property = AwesomeLabel.AwesomeTypeProperty, Value = FontAwesomeTypes.Solid });
            actionButtonIcon.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("actionButtonIcon", actionButtonIcon);

            var mainLayout = new StackLayout { Spacing = 8 };

            var sectionsTitleLabel = new Label { Style = sectionTitle };
            sectionsTitleLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "sectionsSettings"));
            mainLayout.Children.Add(sectionsTitleLabel);

            var templateLayout = new StackLayout { Spacing = 8 };
            var templateLabel = new Label { Style = subSectionTitle };
            templateLabel.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "template"));
            templateLayout.Children.Add(templateLabel);

            var templateComboBox = new FilterableComboBox();
            templateComboBox.SetValue(FilterableComboBoxBase.ItemBackgroundColorProperty, Color.LightGray);
            templateComboBox.SetValue(FilterableComboBoxBase.ExpansionHeightProperty, 200d);
            templateComboBox.SelectedTextColor = (Color)Application.Current.Resources["AppColor"];
            templateComboBox.SetBinding(FilterableComboBoxBase.ItemsSourceProperty, new Binding("Templates"));
            templateComboBox.SetBinding(FilterableComboBoxBase.SelectedItemProperty, new Binding("SelectedTemplateVM", BindingMode.TwoWay));
            var nameBinding = new IndirectBindingExtension { Path = "Name" };
            templateComboBox.ItemValueBinding = ((IMarkupExtension<IndirectBinding>)nameBinding).ProvideValue(null);
            templateLayout.Children.Add(templateComboBox);

            var templateFrame = new Frame
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Content = templateLayout
            };
            mainLayout.Children.Add(templateFrame);

            var delayTitleLabel = new Label { Style = sectionTitle };
            delayTitleLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "delayManagement"));
            mainLayout.Children.Add(delayTitleLabel);

            var delayOuterLayout = new StackLayout { Spacing = 20 };
            var delayLayout = new StackLayout { Spacing = 8 };

            var delayComputeLabel = new Label { Style = subSectionTitle };
            delayComputeLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "delayCompute"));
            delayLayout.Children.Add(delayComputeLabel);

            var delayModesLayout = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap
            };
            delayModesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DelayModesList"));
            BindableLayout.SetItemTemplate(delayModesLayout, new DataTemplate(CreateDelayModeItem));
            delayLayout.Children.Add(delayModesLayout);

            var delayInfoLabel = new Label
            {
                Margin = new Thickness(0, -3, 0, 0),
                Style = subSectionInfo
            };
            delayInfoLabel.SetBinding(Label.TextProperty, new Binding("DelayModeInfo"));
            delayLayout.Children.Add(delayInfoLabel);

            delayOuterLayout.Children.Add(delayLayout);

            var delayFrame = new Frame
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Content = delayOuterLayout
            };
            mainLayout.Children.Add(delayFrame);

            var customizationsTitleLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                Style = sectionTitle
            };
            customizationsTitleLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "customizations"));
            mainLayout.Children.Add(customizationsTitleLabel);

            var customizationsOuterLayout = new StackLayout { Spacing = 20 };
            var newItemsColorLayout = new StackLayout { Spacing = 8 };

            var newItemsColorLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                Style = subSectionTitle
            };
            newItemsColorLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "newItemsColor"));
            newItemsColorLayout.Children.Add(newItemsColorLabel);

            var colorsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            colorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("NewElementsBackgroundColorsList"));
            BindableLayout.SetItemTemplate(colorsLayout, new DataTemplate(CreateNewElementColorItem));

            var colorsScrollView = new ScrollView
            {
                Padding = new Thickness(10, 0),
                Orientation = ScrollOrientation.Horizontal,
                Content = colorsLayout
            };
            newItemsColorLayout.Children.Add(colorsScrollView);

            customizationsOuterLayout.Children.Add(newItemsColorLayout);

            var customizationsFrame = new Frame
            {
                Padding = new Thickness(0, 10),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Content = customizationsOuterLayout
            };
            mainLayout.Children.Add(customizationsFrame);

            var penaltiesTitleLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                Style = sectionTitle
            };
            penaltiesTitleLabel.SetBinding(Label.TextProperty, Loc("Wording.Minutes", "attendancePenalties"));
            mainLayout.Children.Add(penaltiesTitleLabel);

            var penaltiesLayout = new StackLayout();
            penaltiesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PenaltiesSettingsList"));
            BindableLayout.SetItemTemplate(penaltiesLayout, new DataTemplate(CreatePenaltySettingItem));

            var penaltiesFrame = new Frame
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Content = penaltiesLayout
            };
            mainLayout.Children.Add(penaltiesFrame);

            Content = new ScrollView
            {
                Padding = new Thickness(10),
                Content = mainLayout
            };
        }

        // Item views of the three lists, built by the templates of the other pieces.
        private object CreateDelayModeItem() => CreateDelayModeTemplate().CreateContent();

        private object CreateNewElementColorItem() => new ColorSwatchTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private object CreatePenaltySettingItem() => new CheckableItemTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate();

        private sealed partial class ColorSwatchTemplate
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// Reads the colour resource at key, which must exist and hold a Color, and passes it
        /// through CustomColorMarkupExtension at luminosity 0.3.
        /// </summary>
        private static Color LighterColor(string key)
        {
            var extension = new CustomColorMarkupExtension
            {
                Color = (Color)Application.Current.Resources[key],
                Luminosity = 0.3
            };
            return ((IMarkupExtension<Color>)extension).ProvideValue(null);
        }

        /// <summary>
        /// Returns a binding for text in dictionary dict, always from the BatMobile assembly.
        /// </summary>
        private static BindingBase Loc(string dict, string text)
        {
            var extension = new LocExtension
            {
                Dict = dict,
                Assembly = "BatMobile",
                Text = text
            };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }
    }
}
