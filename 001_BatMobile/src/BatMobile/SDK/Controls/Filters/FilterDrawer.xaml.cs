/*
 * Builds the filter drawer's layout in code: a header with a back button and title, a search row
 * hidden in date mode, a select-all row and a template-selected filter list, under a loading
 * overlay.
 */
using BatMobile.SDK.Controls.FontControls;
using BatMobile.SDK.Controls.Filters.Filter;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AwesomeLabel = SolbeRia.XForms.SDK.Controls.FontAwesome.AwesomeLabel;
using FontAwesomeTypes = BatMobile.SDK.Controls.FontControls.FontAwesomeTypes;

namespace BatMobile.SDK.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterDrawer : Drawer
    {
        public FilterDrawer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The close command and the Mode trigger bind to the drawer itself; every other binding
        /// resolves against the BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            DrawerWidth = new OnIdiom<double> {Phone = 280, Tablet = 400};
            BackgroundColor = Color.Transparent;

            var dateFilterItemTemplate = CreateFilterItemTemplate();
            var stringFilterItemTemplate = VisualLabelItemTemplate;
            var filterItemTemplateSelector = new FilterItemTemplateSelector
            {
                DateItemTemplate = dateFilterItemTemplate,
                DefaultItemTemplate = stringFilterItemTemplate
            };

            Resources = new ResourceDictionary
            {
                new Style(typeof(Label)) {Setters = {new Setter {Property = Label.TextColorProperty, Value = Color.White}}},
                {"filterItemTemplate", LabelItemTemplate},
                {"stringFilterItemTemplate", stringFilterItemTemplate},
                {"dateFilterItemTemplate", dateFilterItemTemplate},
                {"rangeFilterItemTemplate", new DataTemplate(LoadDataTemplate)},
                {"filterItemTemplateSelector", filterItemTemplateSelector}
            };

            var closeButton = new ContentButton
            {
                ClickedBackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(3, 0, 5, 0),
                Content = new AwesomeLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = new OnIdiom<double> {Phone = 20, Tablet = 22},
                    Text = "\uF060",
                    TextColor = Color.White
                }
            };
            closeButton.SetBinding(ContentButton.CommandProperty, new Binding("CloseDrawerCommand", source: this));

            var titleLabel = new Label
            {
                FontSize = new OnIdiom<double> {Phone = 22, Tablet = 24},
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

            var searchEntry = new ExtendedEntry
            {
                FocusWhenVisible = true,
                FocusedColor = (Color) Application.Current.Resources["AppColor"],
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            searchEntry.SetBinding(Entry.PlaceholderProperty, ((IMarkupExtension<BindingBase>) new LocExtension
            {
                Dict = "Wording.Skeleton",
                Assembly = "BatMobile",
                Text = "search"
            }).ProvideValue(null));
            searchEntry.SetBinding(Entry.TextProperty, new Binding("SearchValue"));

            var resetSearchButton = new AwesomeButton
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 35,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Text = "\uF00D",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(AwesomeButton)),
                TextColor = Color.White,
                AwesomeType = FontAwesomeTypes.Solid,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            resetSearchButton.SetBinding(Button.CommandProperty, new Binding("ResetSearchCommand"));
            resetSearchButton.SetBinding(IsVisibleProperty, new Binding("SearchValueNotEmpty"));

            var searchLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Triggers =
                {
                    new DataTrigger(typeof(StackLayout))
                    {
                        Binding = new Binding("Mode", source: this),
                        Value = DrawerMode.Date,
                        Setters =
                        {
                            new Setter {Property = IsVisibleProperty, Value = false}
                        }
                    }
                },
                Children =
                {
                    searchEntry,
                    resetSearchButton
                }
            };
            searchLayout.SetBinding(IsVisibleProperty, new Binding("CanSearch"));

            var checkAllBox = new CheckBox
            {
                Color = Color.White
            };
            checkAllBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("AreAllChecked"));

            var selectAllLabel = new Label
            {
                FontSize = new OnIdiom<double> {Phone = 18, Tablet = 21},
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Italic
            };
            selectAllLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>) new LocExtension
            {
                Dict = "Wording.Skeleton",
                Assembly = "BatMobile",
                Text = "selectAll"
            }).ProvideValue(null));

            var selectAllButton = new ContentButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = selectAllLabel
            };
            selectAllButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchAllCheckedCommand"));

            var checkAllLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    checkAllBox,
                    selectAllButton
                }
            };
            checkAllLayout.SetBinding(IsVisibleProperty, new Binding("CanCheckAll"));

            var filterItems = new ItemsControl
            {
                ItemTemplate = filterItemTemplateSelector
            };
            filterItems.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("VisibleFilterItems"));

            var mainLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        HeightRequest = 30,
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(10, 10, 5, 10),
                        Children =
                        {
                            closeButton,
                            titleLabel
                        }
                    },
                    new BoxView
                    {
                        HeightRequest = 1,
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(5, 10),
                        Children =
                        {
                            searchLayout,
                            checkAllLayout,
                            filterItems
                        }
                    }
                }
            };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

            var pageLoader = new PageLoader();
            AbsoluteLayout.SetLayoutBounds(pageLoader, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pageLoader, AbsoluteLayoutFlags.All);
            pageLoader.SetBinding(PageLoader.ShowLoaderProperty, new Binding("IsLoading"));

            MainContent = new AbsoluteLayout
            {
                Children =
                {
                    mainLayout,
                    pageLoader
                }
            };
        }
    }
}
