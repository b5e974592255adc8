/*
 * Builds, in code, the row view for the pre-synchronization popup and returns it as a Grid. Every
 * control binds to paths under "Data" on the row's binding context, so that context must expose a
 * Data object with the named properties. A ContentButton wraps the checkbox, the state icon and
 * the title. Tapping it runs SwitchItemCheckedCommand from the popup's BindingContext, passing the
 * whole row context as the parameter.
 */
using BatMobile.SDK.Controls;
using BatMobile.Site.Flags;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public partial class PreSynchroPopup
    {
        /// <summary>
        /// Each call creates a new set of controls and returns a new outer Grid, so returned views
        /// never share controls.
        /// </summary>
        private object LoadDataTemplate()
        {
            // The -18 left margin equals the 18 width request, which pushes this state view left
            // by its own width, outside the space its column starts at.
            var stateView = new AncestorSynchronizationStateView
            {
                Margin = new Thickness(-18, 0, 0, 0),
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(stateView, 0);
            stateView.SetValue(AncestorSynchronizationStateView.MainFontSizeProperty, 20d);
            stateView.SetValue(AncestorSynchronizationStateView.AwesomeTypeProperty, FontAwesomeTypes.Light2);
            // Visibility and the state view model are bound separately, so the state view can be
            // hidden while it still holds a view model.
            stateView.SetBinding(VisualElement.IsVisibleProperty, "Data.SynchronizationStateVisible");
            stateView.SetBinding(AncestorSynchronizationStateView.SynchronizationStateVMProperty, "Data.SynchronizationStateVM");

            //checkbox
            var checkbox = new CheckBox
            {
                InputTransparent = true,
                Color = (Color)Application.Current.Resources["AppColor"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Triggers =
                {
                    new DataTrigger(typeof(CheckBox))
                    {
                        // When Data.IsSynchronizationEnabled matches "False", this trigger turns
                        // the checkbox from the AppColor resource to gray.
                        Binding = new Binding("Data.IsSynchronizationEnabled"),
                        Value = "False",
                        Setters =
                        {
                            new Setter
                            {
                                Property = CheckBox.ColorProperty,
                                Value = Color.Gray
                            }
                        }
                    }
                }
            };
            Grid.SetColumn(checkbox, 0);
            // The checkbox is input-transparent, so only this binding changes its checked state
            // and taps reach the enclosing button.
            checkbox.SetBinding(CheckBox.IsCheckedProperty, "Data.IsChecked");
            // On iOS the checkbox gets a fixed 30 by 31 size, and the icon and box in the same
            // cell copy its Width and Height.
            if (Device.RuntimePlatform == Device.iOS)
            {
                checkbox.HeightRequest = 30;
                checkbox.WidthRequest = 31;
            }

            var icon = new AwesomeLabel
            {
                TextColor = Color.DarkGray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(icon, 0);
            icon.FontSize = Device.GetNamedSize(NamedSize.Medium, icon);
            icon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Thin);
            icon.SetBinding(Label.TextProperty, "Data.SynchronizationStateIcon");
            // The negate converter shows the icon only when synchronization is disabled. The
            // icon's width follows the checkbox width, so both fill the same space in column 0.
            icon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Data.IsSynchronizationEnabled", converter: (IValueConverter)Application.Current.Resources["negateBooleanConverter"]));
            icon.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", source: checkbox));

            var box = new BoxView
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(box, 0);
            // This transparent box takes the checkbox's height and width. It is added after the
            // checkbox and icon, so it sits on top of them in column 0.
            box.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: checkbox));
            box.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", source: checkbox));

            var title = new HighlightedLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Black, MaxLines = 2, HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 400,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Triggers =
                {
                    new DataTrigger(typeof(HighlightedLabel))
                    {
                        // A title for a disabled row turns gray and is also disabled through the
                        // IsEnabled binding below. A row where Data.IsNotSynchronized is "True"
                        // shows the title in italics.
                        Binding = new Binding("Data.IsSynchronizationEnabled"),
                        Value = "False",
                        Setters =
                        {
                            new Setter
                            {
                                Property = Label.TextColorProperty,
                                Value = Color.Gray
                            }
                        }
                    },
                    new DataTrigger(typeof(HighlightedLabel))
                    {
                        Binding = new Binding("Data.IsNotSynchronized"),
                        Value = "True",
                        Setters =
                        {
                            new Setter
                            {
                                Property = Label.FontAttributesProperty,
                                Value = FontAttributes.Italic
                            }
                        }
                    }
                }
            };
            Grid.SetColumn(title, 1);
            // The title is 18 on phones and 24 on tablets; any other idiom keeps the label's
            // default size.
            if (Device.Idiom == TargetIdiom.Phone)
                title.FontSize = 18;
            else if (Device.Idiom == TargetIdiom.Tablet)
                title.FontSize = 24;
            title.SetBinding(HighlightedLabel.FullTextProperty, "Data.Title");
            title.SetBinding(HighlightedLabel.HighlightedTextProperty, "Data.SearchingWord");
            title.SetBinding(VisualElement.IsEnabledProperty, "Data.IsSynchronizationEnabled");

            // Both columns are Auto, so column 0 takes the checkbox width and column 1 takes the
            // title's 400 request. The title wraps to at most two lines and then truncates at the
            // tail.
            var layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } },
                ColumnSpacing = 0,
                Children = { checkbox, icon, box, title }
            };

            //тыкалка
            var button = new ContentButton
            {
                Content = layout
            };
            Grid.SetColumn(button, 1);

            // The command binds through the popup element, not the row, because the row's own
            // context is only the parameter that "." passes in.
            button.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.SwitchItemCheckedCommand", source: preSynchroPopup));
            button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
            button.SetValue(ContentButton.ClickedOpacityProperty, 0.8);

            // Column 0 sizes to the 18-wide state view and the button takes the remaining star
            // width.
            var template = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
                Children = { stateView, button }
            };

            return template;
        }
    }
}
