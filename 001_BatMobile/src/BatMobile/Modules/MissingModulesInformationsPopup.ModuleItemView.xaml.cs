/*
 * Builds in code the row view for one missing module in the popup's list: a grid holding the
 * module title and three status icon columns, with a horizontal separator line underneath. Every
 * cell binds by property name to a MissingModuleViewModel, so the row's BindingContext is expected
 * to be one. The separator's visibility is driven from two sides: a converter given the row item
 * and modulesList, and a SeparatorVisibilityBehavior given the row item and the page's
 * BindingContext.MissingModules.
 */
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using BatMobile.SDK.Behaviors;
using Xamarin.Forms;
using BatMobile.SDK;

namespace BatMobile.Modules
{
    public partial class MissingModulesInformationsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Each call creates its own styles and controls, so no view instance is shared between
        /// rows built by separate calls.
        /// </summary>
        private object BuildModuleItemView()
        {
            // Base style for text cells. It takes its colour from the application resource
            // "LightBlackTextColor", centres text both ways, and pads 1 unit horizontally and 8
            // vertically. The resource indexer throws if that key is absent.
            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = Application.Current.Resources["LightBlackTextColor"]
                    },
                    new Setter
                    {
                        Property = Label.VerticalTextAlignmentProperty,
                        Value = TextAlignment.Center
                    },
                    new Setter
                    {
                        Property = Label.HorizontalTextAlignmentProperty,
                        Value = TextAlignment.Center
                    },
                    new Setter
                    {
                        Property = Label.PaddingProperty,
                        Value = new Thickness(1,8)
                    }
                },
            };

            // Builds on labelStyle through BasedOn and adds a default glyph and the Light font
            // type. The three status icons set no Text, so they show this glyph, while the
            // back-office icon overrides it.
            var awesomeLabelStyle = new Style(typeof(AwesomeLabel))
            {
                BasedOn = labelStyle,
                Setters = {
                    new Setter
                    {
                        Property = Label.TextProperty,
                        Value = "\uF00C"
                    },
                    new Setter
                    {
                        Property = AwesomeLabel.AwesomeTypeProperty,
                        Value = FontAwesomeTypes.Light
                    },
                },
            };

            // Turns every BoxView in the grid into a vertical rule 1 unit wide in the shared text
            // colour.
            var boxViewStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = Application.Current.Resources["LightBlackTextColor"]
                    },
                    new Setter
                    {
                        Property = VisualElement.WidthRequestProperty,
                        Value = 1d
                    },
                },
            };

            // Column 0 is the fixed 80-unit title. Columns 1, 3 and 5 are auto-width separators
            // sized by boxViewStyle's width of 1. Columns 2, 4 and 6 are star columns that split
            // the remaining width equally. Zero spacing keeps the rules flush against the icons.
            var grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(){ Width = new GridLength(80) },
                    new ColumnDefinition(){ Width = GridLength.Auto },
                    new ColumnDefinition(){ Width = GridLength.Star },
                    new ColumnDefinition(){ Width = GridLength.Auto },
                    new ColumnDefinition(){ Width = GridLength.Star },
                    new ColumnDefinition(){ Width = GridLength.Auto },
                    new ColumnDefinition(){ Width = GridLength.Star }
                },
                ColumnSpacing = 0,
            };
            // labelStyle is stored under a key, so it applies only where it is assigned
            // explicitly. The other two styles are added without keys, which makes them implicit
            // styles for every AwesomeLabel and BoxView inside the grid.
            grid.Resources.Add("labelStyle", labelStyle);
            grid.Resources.Add(awesomeLabelStyle);
            grid.Resources.Add(boxViewStyle);

            var titleLabel = new Label()
            {
                FontSize = 9,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 3,
                Style = labelStyle
            };
            // The title wraps to at most 3 lines at font size 9, then truncates at the tail.
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, nameof(MissingModuleViewModel.ModuleTitle));
            grid.Children.Add(titleLabel);

            // No column is set here, so the icon falls into column 0 and overlays the title,
            // pinned to the top right. Its local Text, Padding and alignment values take
            // precedence over the implicit style's setters.
            var infoIcon = new AwesomeLabel()
            {
                AwesomeType = FontAwesomeTypes.Light,
                Text = "\uF05A",
                FontSize = 8,
                Padding = new Thickness(2),
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End,
            };
            // The info mark starts hidden and this trigger shows it only when the row's Module
            // equals ApplicationModule.OBVOBEX.
            var obvobexTrigger = new DataTrigger(typeof(AwesomeLabel))
            {
                Binding = new Binding(nameof(MissingModuleViewModel.Module)),
                Value = ApplicationModule.OBVOBEX
            };
            // When the bound Module no longer matches, the trigger's setter is undone and
            // IsVisible returns to false.
            obvobexTrigger.Setters.Add(new Setter() { Property = VisualElement.IsVisibleProperty, Value = true });
            infoIcon.Triggers.Add(obvobexTrigger);
            grid.Children.Add(infoIcon);

            var firstSeparator = new BoxView();
            Grid.SetColumn(firstSeparator, 1);
            grid.Children.Add(firstSeparator);

            // Each status column shows the shared glyph only while its bool is true: column 2
            // Activated, column 4 EnabledByProfiles, column 6 EnabledByLicenses.
            var activatedIcon = new AwesomeLabel();
            Grid.SetColumn(activatedIcon, 2);
            activatedIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(MissingModuleViewModel.Activated));
            grid.Children.Add(activatedIcon);

            var secondSeparator = new BoxView();
            Grid.SetColumn(secondSeparator, 3);
            grid.Children.Add(secondSeparator);

            var profilesIcon = new AwesomeLabel();
            Grid.SetColumn(profilesIcon, 4);
            profilesIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(MissingModuleViewModel.EnabledByProfiles));
            grid.Children.Add(profilesIcon);

            var thirdSeparator = new BoxView();
            Grid.SetColumn(thirdSeparator, 5);
            grid.Children.Add(thirdSeparator);

            var licensesIcon = new AwesomeLabel();
            Grid.SetColumn(licensesIcon, 6);
            licensesIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(MissingModuleViewModel.EnabledByLicenses));
            grid.Children.Add(licensesIcon);

            var backOfficeLicensesIcon = new AwesomeLabel()
            {
                Text = "\uF390",
            };
            // Shares column 6 with licensesIcon, so the two overlap in the same cell whenever both
            // flags are true.
            Grid.SetColumn(backOfficeLicensesIcon, 6);
            backOfficeLicensesIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(MissingModuleViewModel.EnabledByBOLicensesOnly));
            grid.Children.Add(backOfficeLicensesIcon);

            //separator
            var propSeparator = new BoxView()
            {
                StyleId = "propSeparator",
                BackgroundColor = (Color)Application.Current.Resources["LightBlackTextColor"],
                HeightRequest = 1
            };
            // The converter is looked up in the page's own Resources first and falls back to the
            // application resources, whose indexer throws if the key is missing there too.
            object separatorVisibilityConverter;
            if (!Resources.TryGetValue("separatorVisibilityConverter", out separatorVisibilityConverter))
                separatorVisibilityConverter = Application.Current.Resources["separatorVisibilityConverter"];
            // The "." path hands the whole row item to the converter, with modulesList passed as
            // the parameter.
            propSeparator.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(".", converter: (IValueConverter)separatorVisibilityConverter, converterParameter: modulesList));

            var separatorBehavior = new SeparatorVisibilityBehavior();
            // Item is read from the separator's own BindingContext, which is the row item, and
            // Source from this page's BindingContext.MissingModules, so the behavior sees both the
            // row and the page's collection.
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: propSeparator));
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.MissingModules", source: this));
            propSeparator.Behaviors.Add(separatorBehavior);

            // Zero spacing places the separator directly beneath the grid.
            return new StackLayout()
            {
                Spacing = 0,
                Children = {
                    grid,
                    propSeparator
                }
            };
        }
    }
}
