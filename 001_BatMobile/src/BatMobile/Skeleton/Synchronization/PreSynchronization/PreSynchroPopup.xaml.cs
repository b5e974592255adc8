/*
 * Builds the pre-synchronization popup in code: a select-all and search header, a tree of sites, a
 * plans option and a synchronize button, all bound by property name to the binding context. The
 * static helpers turn localization and color markup extensions into values usable outside XAML.
 */
using BatMobile.SDK;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Controls.TreeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreSynchroPopup
    {
        private PreSynchroPopup preSynchroPopup;
        private CheckBox switchAllCheckbox;
        private Xamarin.Forms.PancakeView.PancakeView pancakeGradient;

        public PreSynchroPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Produces the binding the localization extension would give in XAML for a dictionary and
        /// text key.
        /// </summary>
        private static BindingBase CreateLocBinding(string dict, string text)
        {
            var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private static Color CreateCustomColor(Color color, double luminosity)
        {
            var extension = new CustomColorMarkupExtension { Color = color, Luminosity = luminosity };
            return ((IMarkupExtension<Color>)extension).ProvideValue(null);
        }

        /// <summary>
        /// The page loader is added after the main stack so it covers it while loading.
        /// </summary>
        private void InitializeComponent()
        {
            preSynchroPopup = this;

            CloseWhenBackgroundIsClicked = false;
            SetBinding(TemplatedPopupPage.CloseCommandProperty, new Binding("CloseCommand"));
            SetBinding(TemplatedPopupPage.PopupTitleProperty, CreateLocBinding("Wording.Skeleton", "presynchroTitle"));
            SetBinding(TemplatedPopupPage.PopupSubtitleProperty, CreateLocBinding("Wording.Skeleton", "presynchroSubtitle"));
            PopupWidth = new OnIdiom<double> { Phone = 350, Tablet = 500 };
            PopupHeight = new OnIdiom<double> { Phone = 500, Tablet = 650 };

            var preSynchroSiteTemplate = new DataTemplate(LoadDataTemplate);
            Resources.Add("preSynchroSiteTemplate", preSynchroSiteTemplate);

            var preSynchroTemplateSelector = new PreSynchroTemplateSelector
            {
                SiteTemplate = preSynchroSiteTemplate,
                SiteGroupTemplate = preSynchroSiteTemplate
            };
            Resources.Add("preSynchroTemplateSelector", preSynchroTemplateSelector);

            var negateBooleanConverter = (IValueConverter)Application.Current.Resources["negateBooleanConverter"];
            var appColor = (Color)Application.Current.Resources["AppColor"];
            var appColorLum030 = (Color)Application.Current.Resources["AppColorLum030"];
            var separatorColor = Color.FromHex("#303030");

            var rootLayout = new AbsoluteLayout();

            var mainStack = new StackLayout { Spacing = 2 };
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);

            // Header: select all, search entry and search button
            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(55) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var switchAllButton = new ContentButton { Margin = new Thickness(30, 0, 0, 0) };
            Grid.SetColumn(switchAllButton, 0);
            switchAllButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchEntryVisible", converter: negateBooleanConverter));
            switchAllButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchAllCommand"));

            var switchAllGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            switchAllCheckbox = new CheckBox
            {
                InputTransparent = true,
                Margin = new Thickness(0, 2, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = appColorLum030
            };
            Grid.SetColumn(switchAllCheckbox, 0);
            switchAllCheckbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelectAllChecked", BindingMode.OneWay));
            if (Device.RuntimePlatform == Device.iOS)
            {
                switchAllCheckbox.HeightRequest = 30;
                switchAllCheckbox.WidthRequest = 31;
            }
            switchAllCheckbox.Triggers.Add(new Trigger(typeof(CheckBox))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false,
                Setters =
                {
                    new Setter { Property = CheckBox.ColorProperty, Value = Color.Gray }
                }
            });
            switchAllGrid.Children.Add(switchAllCheckbox);

            var checkboxCover = new BoxView { BackgroundColor = Color.Transparent };
            Grid.SetColumn(checkboxCover, 0);
            checkboxCover.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: switchAllCheckbox));
            checkboxCover.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", source: switchAllCheckbox));
            switchAllGrid.Children.Add(checkboxCover);

            var selectAllLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = new OnIdiom<double> { Phone = 19, Tablet = 26 },
                TextColor = appColorLum030,
                FontAttributes = FontAttributes.Italic,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(selectAllLabel, 1);
            selectAllLabel.SetBinding(Label.TextProperty, CreateLocBinding("Wording.Skeleton", "selectAll"));
            switchAllGrid.Children.Add(selectAllLabel);

            switchAllButton.Content = switchAllGrid;
            headerGrid.Children.Add(switchAllButton);

            var searchEntry = new ExtendedEntry
            {
                FocusedColor = appColorLum030,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                Placeholder = "...",
                ReturnType = ReturnType.Search,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(searchEntry, 0);
            searchEntry.SetValue(ExtendedEntry.FocusWhenVisibleProperty, true);
            searchEntry.SetBinding(Entry.TextProperty, new Binding("SearchValue"));
            searchEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("SearchCommand"));
            searchEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchEntryVisible"));
            headerGrid.Children.Add(searchEntry);

            var searchButton = new ContentButton();
            Grid.SetColumn(searchButton, 1);
            searchButton.SetBinding(ContentButton.CommandProperty, new Binding("OpenCloseSearchCommand"));
            searchButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdatingSearch", converter: negateBooleanConverter));
            searchButton.SetValue(ContentButton.ClickedOpacityProperty, 0.5);

            var searchIcon = new AwesomeLabel
            {
                BackgroundColor = Color.Transparent,
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 26 },
                TextColor = appColorLum030,
                Margin = new Thickness(0, 2, 0, 0),
                Padding = new Thickness(0),
                WidthRequest = 40,
                HeightRequest = 40,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            searchIcon.SetBinding(Label.TextProperty, new Binding("SearchStateIcon"));
            searchIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            searchButton.Content = searchIcon;
            headerGrid.Children.Add(searchButton);

            var searchIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = CreateCustomColor(appColor, 0.2)
            };
            Grid.SetColumn(searchIndicator, 1);
            searchIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdatingSearch"));
            if (Device.RuntimePlatform == Device.iOS)
            {
                searchIndicator.Scale = 1.5;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                searchIndicator.Scale = 0.75;
            }
            headerGrid.Children.Add(searchIndicator);

            mainStack.Children.Add(headerGrid);

            mainStack.Children.Add(new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Tree of sites
            var treeLayout = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            var treeView = new TreeView
            {
                ItemTemplateSelector = preSynchroTemplateSelector,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Both,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            treeView.SetBinding(TreeView.RootNodeProperty, new Binding("PreSynchroPartsTree"));
            treeView.SetValue(TreeView.CanDragProperty, false);
            treeView.SetValue(TreeView.DropAreasHeightProperty, 0d);
            AbsoluteLayout.SetLayoutBounds(treeView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(treeView, AbsoluteLayoutFlags.All);
            treeView.Scrolled += ScrollView_Scrolled;
            treeView.Triggers.Add(new DataTrigger(typeof(TreeView))
            {
                Binding = new Binding("IsUserSubcontractor"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = TreeView.InnerPaddingProperty, Value = new Thickness(0, 0, 0, 0) }
                }
            });
            treeLayout.Children.Add(treeView);

            pancakeGradient = new Xamarin.Forms.PancakeView.PancakeView { BackgroundColor = Color.Transparent };
            pancakeGradient.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStartPointProperty, new Point(0, 0));
            pancakeGradient.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientEndPointProperty, new Point(0, 1));
            AbsoluteLayout.SetLayoutBounds(pancakeGradient, new Rectangle(0, 1, 1, 40));
            AbsoluteLayout.SetLayoutFlags(pancakeGradient, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            var gradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
            var transparentStop = new Xamarin.Forms.PancakeView.GradientStop();
            transparentStop.SetValue(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, new Color(1, 1, 1, 0));
            transparentStop.SetValue(Xamarin.Forms.PancakeView.GradientStop.OffsetProperty, 0f);
            gradientStops.Add(transparentStop);
            var whiteStop = new Xamarin.Forms.PancakeView.GradientStop();
            whiteStop.SetValue(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, new Color(1, 1, 1, 1));
            whiteStop.SetValue(Xamarin.Forms.PancakeView.GradientStop.OffsetProperty, 1f);
            gradientStops.Add(whiteStop);
            pancakeGradient.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStopsProperty, gradientStops);
            treeLayout.Children.Add(pancakeGradient);

            var noDataScrollView = new ScrollView();
            noDataScrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTreeEmpty"));
            AbsoluteLayout.SetLayoutBounds(noDataScrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(noDataScrollView, AbsoluteLayoutFlags.All);
            var noDataIndicator = new NoDataIndicator();
            noDataIndicator.Triggers.Add(new DataTrigger(typeof(NoDataIndicator))
            {
                Binding = new Binding("IsSearchActive"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = NoDataIndicator.ModeProperty, Value = NoDataMode.Search }
                }
            });
            noDataScrollView.Content = noDataIndicator;
            treeLayout.Children.Add(noDataScrollView);

            var bottomSeparator = new BoxView
            {
                BackgroundColor = separatorColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(bottomSeparator, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(bottomSeparator, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            treeLayout.Children.Add(bottomSeparator);

            mainStack.Children.Add(treeLayout);

            // Plans option
            var plansButton = new ContentButton();
            plansButton.SetBinding(ContentButton.CommandProperty, new Binding("SynchroParametersVM.TogglePlanSynchronizationCommand"));
            plansButton.Triggers.Add(new Trigger(typeof(ContentButton))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false,
                Setters =
                {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                }
            });

            var plansStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var plansCheckbox = new CheckBox
            {
                Color = CreateCustomColor(appColor, -0.4),
                VerticalOptions = LayoutOptions.Center
            };
            plansCheckbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SynchroParametersVM.NeedPlansToBeSynchronized"));
            plansStack.Children.Add(plansCheckbox);

            var plansLabel = new Label
            {
                TextColor = separatorColor,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };
            plansLabel.SetBinding(Label.TextProperty, CreateLocBinding("Wording.Business", "includePlansInSynchro"));
            plansStack.Children.Add(plansLabel);

            plansButton.Content = plansStack;
            mainStack.Children.Add(plansButton);

            // Synchronize button
            var synchronizeButton = new Button
            {
                Margin = new Thickness(0, 4, 0, 0),
                Style = (Style)Application.Current.Resources["PopupButton"]
            };
            synchronizeButton.SetBinding(Button.CommandProperty, new Binding("SynchronizeSitesCommand"));
            synchronizeButton.SetBinding(Button.TextProperty, new Binding("SelectedSitesString"));
            synchronizeButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("SelectedSitesCount"),
                Value = "0",
                Setters =
                {
                    new Setter { Property = VisualElement.IsEnabledProperty, Value = false }
                }
            });
            mainStack.Children.Add(synchronizeButton);

            rootLayout.Children.Add(mainStack);

            var pageLoader = new PageLoader();
            pageLoader.SetBinding(PageLoader.ShowLoaderProperty, new Binding("IsLoading"));
            AbsoluteLayout.SetLayoutBounds(pageLoader, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pageLoader, AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(pageLoader);

            SetValue(TemplatedPopupPage.MainContentProperty, rootLayout);
        }
    }
}
