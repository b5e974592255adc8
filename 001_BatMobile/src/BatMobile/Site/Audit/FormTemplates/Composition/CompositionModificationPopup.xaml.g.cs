using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public partial class CompositionModificationPopup : TemplatedPopupPage
    {
        private void InitializeComponent()
        {
            SetValue(Rg.Plugins.Popup.Pages.PopupPage.CloseWhenBackgroundIsClickedProperty, false);

            var titleText = new LocExtension { Dict = "Wording.Audit", Assembly = "BatMobile", Text = "editCompoTitle" };
            SetBinding(TemplatedPopupPage.PopupTitleProperty, ((IMarkupExtension<BindingBase>)titleText).ProvideValue(null));

            PopupWidth = new OnIdiom<double> { Phone = 400d, Tablet = 500d };

            Resources.Add("itemTemplateSelector", new AuditFormTemplateItemTemplateSelector());

            var expandButton = new Style(typeof(RoundedButton));
            expandButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            expandButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
            expandButton.Setters.Add(new Setter { Property = RoundedButton.BackgroundColorProperty, Value = Application.Current.Resources["AppColor"] });
            expandButton.Setters.Add(new Setter { Property = ContentButton.ClickedBackgroundColorProperty, Value = Application.Current.Resources["AppColorLum030"] });
            Resources.Add("expandButton", expandButton);

            var expandButtonIcon = new Style(typeof(AwesomeLabel));
            expandButtonIcon.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            expandButtonIcon.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            expandButtonIcon.Setters.Add(new Setter { Property = AwesomeLabel.AwesomeTypeProperty, Value = FontAwesomeTypes.Light });
            expandButtonIcon.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            expandButtonIcon.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("expandButtonIcon", expandButtonIcon);

            var elementFormTemplate = new ControlTemplate();
            var elementFormTemplateLoader = new ElementFormTemplateLoader();
            elementFormTemplateLoader.parentValues = new object[] { elementFormTemplate, this };
            elementFormTemplateLoader.root = this;
            ((IDataTemplate)elementFormTemplate).LoadTemplate = elementFormTemplateLoader.LoadDataTemplate;
            Resources.Add("elementFormTemplate", elementFormTemplate);

            var elementGroupTemplate = new ControlTemplate();
            var elementGroupTemplateLoader = new ElementGroupTemplateLoader();
            elementGroupTemplateLoader.parentValues = new object[] { elementGroupTemplate, this };
            elementGroupTemplateLoader.root = this;
            ((IDataTemplate)elementGroupTemplate).LoadTemplate = elementGroupTemplateLoader.LoadDataTemplate;
            Resources.Add("elementGroupTemplate", elementGroupTemplate);

            var groupTemplate = new ControlTemplate();
            var groupTemplateLoader = new GroupTemplateLoader();
            groupTemplateLoader.parentValues = new object[] { groupTemplate, this };
            groupTemplateLoader.root = this;
            ((IDataTemplate)groupTemplate).LoadTemplate = groupTemplateLoader.LoadDataTemplate;
            Resources.Add("groupTemplate", groupTemplate);

            var rootLayout = new AbsoluteLayout();

            var grid = new Grid();
            grid.SetValue(View.MarginProperty, new Thickness(0d));
            grid.SetValue(Grid.RowSpacingProperty, 0d);
            grid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("40,*,Auto"));
            AbsoluteLayout.SetLayoutBounds(grid, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(grid, AbsoluteLayoutFlags.All);

            var header = new StackLayout
            {
                Padding = new Thickness(5d),
                Spacing = 5d,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(header, 0);

            var editOnlineButton = new ContentButton();
            editOnlineButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            editOnlineButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            editOnlineButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(8d, 0d));
            editOnlineButton.ClickedTextColor = (Color)Application.Current.Resources["AppColorLum030"];
            editOnlineButton.SetBinding(ContentButton.CommandProperty, new Binding("OpenFormsEditionCommand"));

            var editOnlineLabel = new Label
            {
                FontSize = 14d,
                TextColor = (Color)Application.Current.Resources["AppColor"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextDecorations = TextDecorations.Underline
            };
            var editOnlineText = new LocExtension { Dict = "Wording.Audit", Assembly = "BatMobile", Text = "editFormsOnline" };
            editOnlineLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)editOnlineText).ProvideValue(null));
            editOnlineButton.SetValue(ContentView.ContentProperty, editOnlineLabel);
            header.Children.Add(editOnlineButton);

            var refreshButton = new RoundedButton();
            refreshButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
            refreshButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            refreshButton.Style = expandButton;
            refreshButton.SetBinding(ContentButton.CommandProperty, new Binding("FetchAuditReferentielCommand"));
            refreshButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsRefreshing", converter: (IValueConverter)Application.Current.Resources["negateBooleanConverter"]));
            refreshButton.SetValue(View.MarginProperty, new Thickness(0d, 0d, 10d, 0d));

            var refreshIcon = new AwesomeLabel();
            refreshIcon.SetValue(Label.TextProperty, "\uF2F9");
            refreshIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            refreshIcon.Style = expandButtonIcon;
            refreshButton.SetValue(ContentView.ContentProperty, refreshIcon);
            header.Children.Add(refreshButton);

            var expandAllButton = new RoundedButton();
            expandAllButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            expandAllButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            expandAllButton.Style = expandButton;
            expandAllButton.SetBinding(ContentButton.CommandProperty, new Binding("ExpandAllCommand"));

            var expandAllIcon = new AwesomeLabel();
            expandAllIcon.SetValue(Label.TextProperty, "\uF103");
            expandAllIcon.Style = expandButtonIcon;
            expandAllButton.SetValue(ContentView.ContentProperty, expandAllIcon);
            header.Children.Add(expandAllButton);

            var collapseAllButton = new RoundedButton();
            collapseAllButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            collapseAllButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            collapseAllButton.Style = expandButton;
            collapseAllButton.SetBinding(ContentButton.CommandProperty, new Binding("CollapseAllCommand"));

            var collapseAllIcon = new AwesomeLabel();
            collapseAllIcon.SetValue(Label.TextProperty, "\uF102");
            collapseAllIcon.Style = expandButtonIcon;
            collapseAllButton.SetValue(ContentView.ContentProperty, collapseAllIcon);
            header.Children.Add(collapseAllButton);

            grid.Children.Add(header);

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding("FetchAuditReferentielCommand"));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
            Grid.SetRow(refreshView, 1);

            var itemsControl = new ItemsControl();
            itemsControl.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
            itemsControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RootItems"));
            itemsControl.SetValue(ItemsControl.SpacingProperty, 10d);
            itemsControl.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10d, 5d, 10d, 10d));

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new ItemTemplateLoader();
            itemTemplateLoader.parentValues = new object[] { itemTemplate, itemsControl, refreshView, grid, rootLayout, this };
            itemTemplateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            itemsControl.SetValue(ItemsControl.ItemTemplateProperty, itemTemplate);

            refreshView.SetValue(ContentView.ContentProperty, itemsControl);
            grid.Children.Add(refreshView);

            var validateButton = new Xamarin.Forms.Button();
            Grid.SetRow(validateButton, 2);
            validateButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding("ValidateCommand"));
            var validateText = new LocExtension { Dict = "Wording.Skeleton", Assembly = "BatMobile", Text = "validate" };
            validateButton.SetBinding(Xamarin.Forms.Button.TextProperty, ((IMarkupExtension<BindingBase>)validateText).ProvideValue(null));
            validateButton.Style = (Style)Application.Current.Resources["PopupButton"];
            validateButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
            grid.Children.Add(validateButton);

            rootLayout.Children.Add(grid);

            SetValue(TemplatedPopupPage.MainContentProperty, rootLayout);
        }

        private sealed class ElementFormTemplateLoader
        {
            internal object[] parentValues;
            internal CompositionModificationPopup root;
            internal object LoadDataTemplate() => CreateCompositionItemTemplate().CreateContent();
        }

        private sealed class ElementGroupTemplateLoader
        {
            internal object[] parentValues;
            internal CompositionModificationPopup root;
            internal object LoadDataTemplate() => root.CreateGroupItemTemplate().CreateContent();
        }

        private sealed class GroupTemplateLoader
        {
            internal object[] parentValues;
            internal CompositionModificationPopup root;
            internal object LoadDataTemplate() => root.CreateItemsControl();
        }

        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal CompositionModificationPopup root;
            internal object LoadDataTemplate() => root.CreateItemView();
        }
    }
}
