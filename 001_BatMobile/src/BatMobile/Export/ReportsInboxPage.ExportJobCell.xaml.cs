/*
 * Builds, in code, the list cell that shows one export job in the reports inbox. A colored outer
 * frame holds a white rounded card, and the card's whole body is a button: a tap toggles the
 * item's selection and a long press starts multi-selection. Inside, a three-column grid shows the
 * job name and details, status icons in the middle column chosen by the job's state flags, and
 * either a checkbox or an actions drop-down in the last column. Bindings with no source read the
 * cell's item, while those with source: this read the page's BindingContext, which must expose the
 * two commands and IsInMultiSelectionMode.
 */
using System;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ExtendedButton = BatMobile.SDK.Controls.Buttons.ExtendedButton;
using IosCell = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Cell;

namespace BatMobile.Export
{
    public partial class ReportsInboxPage : PageSkeleton
    {
        /// <summary>
        /// Shared by the name label, the detail labels and several icons so that all the cell's
        /// text has one dark tone.
        /// </summary>
        private static readonly Color DarkTextColor = Color.FromHex("#303030");

        /// <summary>
        /// Each call builds a new, separate tree of views and caches nothing, so every item gets
        /// its own controls and triggers.
        /// </summary>
        private ViewCell CreateExportJobCell()
        {
            var cell = new ViewCell();
            // Casting the looked-up resource to the Color struct requires the key to exist,
            // because FindStaticResource returns null on a miss and unboxing null throws.
            cell.SetValue(IosCell.DefaultBackgroundColorProperty, (Color)FindStaticResource("BackgroundColor"));

            // The uneven padding (8 left, 2 right, 1 bottom, 0 top) lets the AppColor background
            // show as a left stripe and thin edges around the white card.
            var outerFrame = new PancakeView
            {
                Padding = new Thickness(8, 0, 2, 1),
                BackgroundColor = (Color)FindStaticResource("AppColor")
            };

            var card = new PancakeView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start
            };
            card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(3));
            // Greys the card whenever the item's IsEnabled is false.
            var disabledCardTrigger = new DataTrigger(typeof(PancakeView))
            {
                Binding = new Binding("IsEnabled"),
                Value = "False"
            };
            disabledCardTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#E0E0E0") });
            card.Triggers.Add(disabledCardTrigger);

            var button = new ExtendedButton();
            // The "." binding hands the item itself to the page's toggle command, while source:
            // this makes the command path resolve on the page rather than on the item.
            button.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ToggleElementSelectionCommand", source: this));
            button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
            // A confirmed long press sends the same item to the page's command that turns on
            // multi-selection.
            button.SetBinding(ExtendedButton.LongPressConfirmedCommandProperty, new Binding("BindingContext.ActivateMultiSelectionModeCommand", source: this));
            button.SetBinding(ExtendedButton.LongPressConfirmedCommandParameterProperty, new Binding("."));

            // A MultiTrigger applies only when all its conditions hold, so the button fades to 0.2
            // just for disabled items while the page is in multi-selection mode.
            var disabledInMultiSelectionTrigger = new MultiTrigger(typeof(ExtendedButton));
            disabledInMultiSelectionTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("BindingContext.IsInMultiSelectionMode", source: this),
                Value = "True"
            });
            disabledInMultiSelectionTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsEnabled"),
                Value = "False"
            });
            disabledInMultiSelectionTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.2 });
            button.Triggers.Add(disabledInMultiSelectionTrigger);

            // Dims the whole button content to 0.3 while the item reports IsAnalysing.
            var analysingTrigger = new DataTrigger(typeof(ExtendedButton))
            {
                Binding = new Binding("IsAnalysing"),
                Value = "True"
            };
            analysingTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.3 });
            button.Triggers.Add(analysingTrigger);

            // The height is 60 on Android, 78 on iOS and 0 on any other platform.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                Padding = new Thickness(10, 0, 5, 0),
                HeightRequest = Device.RuntimePlatform == Device.Android ? 60 : Device.RuntimePlatform == Device.iOS ? 78 : 0
            };
            // Column 0 takes the remaining width for text, column 1 sizes to the status icons and
            // column 2 sizes to the checkbox or menu button.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The style is also stored under "statusLabel" in the grid's resources, but the icons
            // below receive it directly through their Style property.
            var statusLabelStyle = new Style(typeof(AwesomeLabel));
            statusLabelStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 25d });
            statusLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            statusLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            grid.Resources.Add("statusLabel", statusLabelStyle);

            var textStack = new StackLayout
            {
                Spacing = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(textStack, 0);

            // One bold line that truncates at the tail, so long job names never change the row
            // height.
            var nameLabel = new HighlightedLabel
            {
                FontSize = 13,
                MaxLines = 1,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Bold,
                TextColor = DarkTextColor,
                Style = (Style)FindStaticResource("highlightedSearchLabel")
            };
            nameLabel.SetBinding(HighlightedLabel.FullTextProperty, new Binding("Name"));
            textStack.Children.Add(nameLabel);

            var detailsGrid = new Grid();
            // The type/length column is fixed at 75 units, the group description takes what is
            // left, and the expiration info sizes to its text.
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Added without a key, this becomes an implicit style for every HighlightedLabel
            // inside detailsGrid, layering 10-point dark text on top of the shared
            // highlightedSearchLabel style.
            var detailLabelStyle = new Style(typeof(HighlightedLabel))
            {
                BasedOn = (Style)FindStaticResource("highlightedSearchLabel")
            };
            detailLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10d });
            detailLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = DarkTextColor });
            detailsGrid.Resources.Add(detailLabelStyle);

            var typeLengthLabel = new HighlightedLabel();
            Grid.SetColumn(typeLengthLabel, 0);
            typeLengthLabel.SetBinding(HighlightedLabel.FullTextProperty, new Binding("TypeLength"));
            detailsGrid.Children.Add(typeLengthLabel);

            var groupLabel = new HighlightedLabel();
            Grid.SetColumn(groupLabel, 1);
            groupLabel.SetBinding(HighlightedLabel.FullTextProperty, new Binding("ExportGroupDescription"));
            detailsGrid.Children.Add(groupLabel);

            var expirationLabel = new HighlightedLabel();
            Grid.SetColumn(expirationLabel, 2);
            expirationLabel.SetBinding(HighlightedLabel.FullTextProperty, new Binding("ExpirationInfo"));
            detailsGrid.Children.Add(expirationLabel);

            textStack.Children.Add(detailsGrid);
            grid.Children.Add(textStack);

            // All status icons sit in column 1 and overlap; their IsVisible bindings alone decide
            // which are drawn, so any flags that are true at once show stacked.
            var errorIcon = new AwesomeLabel { Style = statusLabelStyle, Text = "\uF057" };
            Grid.SetColumn(errorIcon, 1);
            errorIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInError"));
            errorIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            // Red at 0.7 opacity, produced through CreateCustomColor.
            errorIcon.TextColor = CreateCustomColor(Color.Red, 0.7);
            grid.Children.Add(errorIcon);

            // Visible only when the page is not in multi-selection mode (the mode flag goes
            // through negateBooleanConverter) and the item is finished; the allTrueMultiConverter
            // resource combines the two values.
            var finishedIcon = new AwesomeLabel { Style = statusLabelStyle, Text = "\uF058", HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(finishedIcon, 1);
            finishedIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            finishedIcon.TextColor = CreateCustomColor(Color.Green, 0.7);
            finishedIcon.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("allTrueMultiConverter"),
                Bindings =
                {
                    new Binding("BindingContext.IsInMultiSelectionMode", converter: (IValueConverter)FindStaticResource("negateBooleanConverter"), source: this),
                    new Binding("IsFinished")
                }
            });
            grid.Children.Add(finishedIcon);

            var analysingIcon = new AwesomeLabel { Style = statusLabelStyle, Text = "\uF017", TextColor = DarkTextColor };
            Grid.SetColumn(analysingIcon, 1);
            analysingIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnalysing"));
            analysingIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Light);
            grid.Children.Add(analysingIcon);

            // Unlike the other icons, this one centers its glyph and rotates, marking a job that
            // is pending or running.
            var runningIcon = new AwesomeLabel
            {
                Style = statusLabelStyle,
                Text = "\uF3F4",
                TextColor = (Color)FindStaticResource("AppColorLum030"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(runningIcon, 1);
            runningIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPendingOrRunning"));
            runningIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Light);
            runningIcon.SetValue(AwesomeLabel.RotatingProperty, true);
            grid.Children.Add(runningIcon);

            var timedOutIcon = new AwesomeLabel { Style = statusLabelStyle, Text = "\uF253", TextColor = DarkTextColor };
            Grid.SetColumn(timedOutIcon, 1);
            timedOutIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTimedOut"));
            timedOutIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
            grid.Children.Add(timedOutIcon);

            // The checkbox and the actions button share column 2: the checkbox uses the page's
            // mode flag with IsEnabled, the button uses the negated flag with IsEnabled, so they
            // take turns as the mode changes and a disabled item shows neither.
            var selectionBox = new CheckBox();
            Grid.SetColumn(selectionBox, 2);
            selectionBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected"));
            selectionBox.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("allTrueMultiConverter"),
                Bindings =
                {
                    new Binding("BindingContext.IsInMultiSelectionMode", source: this),
                    new Binding("IsEnabled")
                }
            });
            grid.Children.Add(selectionBox);

            var actionsButton = new DropDownButton { WidthRequest = 25 };
            Grid.SetColumn(actionsButton, 2);
            actionsButton.SetValue(DropDownButton.ItemMarginProperty, new Thickness(8, 3));
            actionsButton.SetValue(DropDownButton.GlobalPaddingProperty, new Thickness(1, 5));
            // Opens below the button, aligned to its right edge, with the Auto flag also set.
            actionsButton.SetValue(DropDownButton.PositionProperty, DropDownPosition.Below | DropDownPosition.AlignRight | DropDownPosition.Auto);
            // The menu entries come from the item's ActionItems, so each job provides its own
            // actions.
            actionsButton.SetBinding(DropDownButton.ItemsSourceProperty, new Binding("ActionItems"));
            actionsButton.SetValue(DropDownButton.ItemsHorizontalTextAlignmentProperty, TextAlignment.Start);
            actionsButton.SetValue(DropDownButton.MenuSeparatorsColorProperty, Color.LightGray);
            actionsButton.SetValue(DropDownButton.MenuBorderColorProperty, Color.Gray);
            actionsButton.SetValue(ContentButton.ClickedTextColorProperty, Color.White);
            actionsButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("allTrueMultiConverter"),
                Bindings =
                {
                    new Binding("BindingContext.IsInMultiSelectionMode", converter: (IValueConverter)FindStaticResource("negateBooleanConverter"), source: this),
                    new Binding("IsEnabled")
                }
            });

            var menuIconFrame = new PancakeView();
            menuIconFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(3));
            var menuIcon = new AwesomeLabel
            {
                Text = "\uF142",
                TextColor = DarkTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The size is derived from the Medium named size for this label type, so it follows
            // the platform's scale rather than a fixed number.
            menuIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, menuIcon);
            menuIconFrame.Content = menuIcon;
            actionsButton.Content = menuIconFrame;
            grid.Children.Add(actionsButton);

            // Spanning all three columns and added last, the loader is drawn over the row's other
            // content while IsLoading is true.
            var loader = new PageLoader();
            Grid.SetColumn(loader, 0);
            Grid.SetColumnSpan(loader, 3);
            loader.SetValue(PageLoader.AnimationHeightProperty, 40d);
            loader.SetValue(PageLoader.AnimationWidthProperty, 40d);
            loader.SetBinding(PageLoader.ShowLoaderProperty, new Binding("IsLoading"));
            grid.Children.Add(loader);

            // Assembly runs inside out: grid into button, button into card, card into frame, frame
            // into the cell, so the button covers the whole card and receives the taps.
            button.Content = grid;
            card.Content = button;
            outerFrame.Content = card;
            cell.View = outerFrame;
            return cell;
        }

        /// <summary>
        /// Looks the key up in the page's own resources first, then in the application's, and
        /// returns null when neither holds it; Style and converter casts then yield null, while
        /// Color casts throw.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Wraps a color with an opacity by running the markup extension in code, calling
        /// ProvideValue with a null service provider; the extension itself decides how the opacity
        /// is applied.
        /// </summary>
        private static Color CreateCustomColor(Color color, double opacity)
        {
            var extension = new CustomColorMarkupExtension { Opacity = opacity };
            extension.SetValue(CustomColorMarkupExtension.ColorProperty, color);
            return ((IMarkupExtension<Color>)extension).ProvideValue(null);
        }
    }
}
