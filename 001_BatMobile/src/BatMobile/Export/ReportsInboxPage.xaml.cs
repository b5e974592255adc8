/*
 * Builds the reports inbox page in code: a filters button with a counter, download and import
 * toolbar items, a sort drop-down, a grouped list of pipelines and a no-data indicator. Most
 * toolbar bindings take the page itself as source and read paths under its BindingContext.
 */
using System;
using System.Linq;
using BatMobile.SDK;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export
{
    public partial class ReportsInboxPage : PageSkeleton
    {
        /// <summary>
        /// Holds the page itself so toolbar bindings can use it as their source.
        /// </summary>
        private ReportsInboxPage inboxPage;

        /// <summary>
        /// Counter badge example: FiltersCounter 2 is Greater than 0, giving "True" and showing the
        /// badge; 0 gives "False" and hides it.
        /// </summary>
        private void InitializeComponent()
        {
            inboxPage = this;
            SetValue(IsSearchableProperty, true);

            var highlightedSearchLabel = new Style(typeof(HighlightedLabel));
            highlightedSearchLabel.Setters.Add(new Setter
            {
                Property = HighlightedLabel.BackgroundProperty,
                Value = Application.Current.Resources["AppColor"]
            });
            highlightedSearchLabel.Setters.Add(new Setter
            {
                Property = HighlightedLabel.HighlightedTextProperty,
                Value = new Binding("BindingContext.InboxDisplayer.SearchingWord", source: inboxPage)
            });
            Resources.Add("highlightedSearchLabel", highlightedSearchLabel);

            int filtersCountComparingValue = 0;
            Resources.Add("filtersCountComparingValue", filtersCountComparingValue);

            var multiSelectionTrigger = new DataTrigger(typeof(PageSkeleton))
            {
                Binding = new Binding("IsInMultiSelectionMode"),
                Value = "True"
            };
            multiSelectionTrigger.Setters.Add(new Setter
            {
                Property = NavigationBackActionProperty,
                Value = NavigationBackAction.Cancel
            });
            Triggers.Add(multiSelectionTrigger);

            var filtersItem = new SkeletonToolBarItem();
            filtersItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenFiltersCommand", source: inboxPage));
            filtersItem.SetValue(SkeletonToolBarItem.TextProperty, "\uE17C");
            filtersItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            filtersItem.SetBinding(SkeletonToolBarItem.CounterProperty, new Binding("BindingContext.FiltersCounter", source: inboxPage));
            var filtersCountConverter = new CompareConverter
            {
                ComparingValue = filtersCountComparingValue,
                ComparisonOperator = CompareConverter.OperatorType.Greater,
                TrueObject = "True",
                FalseObject = "False"
            };
            filtersItem.SetBinding(SkeletonToolBarItem.ShowCounterProperty, new Binding("BindingContext.FiltersCounter", converter: filtersCountConverter, source: inboxPage));
            ToolBarItemsPrimary.Add(filtersItem);

            var gedImportItem = new SkeletonToolBarItem();
            gedImportItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            gedImportItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.AddSelectedJobsToGedCommand", source: inboxPage));
            gedImportItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "gedImportDocument"));
            gedImportItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            gedImportItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF56F");
            ToolBarItemsSecondary.Add(gedImportItem);

            var downloadItem = new SkeletonToolBarItem();
            downloadItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            downloadItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.DownloadSelectedJobsCommand", source: inboxPage));
            downloadItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "download"));
            downloadItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            downloadItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF019");
            ToolBarItemsSecondary.Add(downloadItem);

            var sortButton = new DropDownButton { Margin = new Thickness(5, 5, 0, 0) };
            sortButton.SetValue(DropDownButton.ItemMarginProperty, new Thickness(10, 5));
            sortButton.SetValue(DropDownButton.GlobalPaddingProperty, new Thickness(1, 5));
            sortButton.SetValue(DropDownButton.MenuSeparatorMarginProperty, new Thickness(0));
            sortButton.SetBinding(DropDownButton.ItemsSourceProperty, "InboxDisplayer.AvailableSorts.Values");
            sortButton.SetValue(DropDownButton.MenuSeparatorsColorProperty, Color.LightGray);
            sortButton.SetValue(DropDownButton.MenuBorderColorProperty, Color.Gray);
            sortButton.SetValue(ContentButton.ClickedTextColorProperty, Color.White);
            sortButton.SetValue(DropDownButton.PositionProperty, DropDownPosition.BottomLeft);

            var sortByText = new Span();
            sortByText.SetBinding(Span.TextProperty, Localized("Wording.Skeleton", "sortBy"));
            var sortLabelText = new Span();
            sortLabelText.SetBinding(Span.TextProperty, "InboxDisplayer.SortLabel");
            var sortLabel = new Label
            {
                TextColor = Color.Gray,
                FormattedText = new FormattedString
                {
                    Spans = { sortByText, new Span { Text = "  " }, sortLabelText }
                }
            };
            sortButton.Content = sortLabel;

            var pipelinesList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(10, 25, 10, 10),
                BackgroundColor = Color.Transparent,
                IsGroupingEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                RowHeight = Device.RuntimePlatform == Device.Android ? -1 : Device.RuntimePlatform == Device.iOS ? 78 : 0,
                HasUnevenRows = Device.RuntimePlatform == Device.Android,
                GroupHeaderTemplate = new DataTemplate(CreateGroupHeaderCell),
                ItemTemplate = new DataTemplate(CreateExportJobCell)
            };
            AbsoluteLayout.SetLayoutBounds(pipelinesList, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pipelinesList, AbsoluteLayoutFlags.All);
            pipelinesList.SetBinding(ListView.ItemsSourceProperty, "Pipelines");

            var noDataIndicator = new NoDataIndicator();
            AbsoluteLayout.SetLayoutBounds(noDataIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(noDataIndicator, AbsoluteLayoutFlags.PositionProportional);
            noDataIndicator.SetBinding(IsVisibleProperty, "IsEmpty");
            var searchingTrigger = new DataTrigger(typeof(NoDataIndicator))
            {
                Binding = new Binding("InboxDisplayer.IsSearching"),
                Value = "True"
            };
            searchingTrigger.Setters.Add(new Setter
            {
                Property = NoDataIndicator.ModeProperty,
                Value = NoDataMode.Search
            });
            noDataIndicator.Triggers.Add(searchingTrigger);

            Content = new AbsoluteLayout
            {
                Children = { sortButton, pipelinesList, noDataIndicator }
            };
        }

        /// <summary>
        /// Header row of one export pipeline: its name, type, context, date and progression, which a tap opens or closes
        /// (its jobs are listed under it while open), and the menu of the pipeline's actions.
        /// </summary>
        private static ViewCell CreateGroupHeaderCell()
        {
            var layout = new StackLayout { Padding = new Thickness(0, 10, 0, 5), Spacing = 2 };
            // Each path is a property of the group object, shown as one label, stacked in this
            // order.
            foreach (var path in new[] { "Name", "Type", "ContextName", "Date", "Progression" })
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, path);
                layout.Children.Add(label);
            }
            // The text block fills the row's width, so the whole area left of the actions button
            // toggles the group.
            var toggle = new ContentButton { Content = layout, HorizontalOptions = LayoutOptions.FillAndExpand };
            toggle.SetBinding(ContentButton.CommandProperty, "ToggleExpansionCommand");
            // The narrow button's menu lists the group's ActionItems.
            var actions = new DropDownButton { WidthRequest = 30, Content = new AwesomeLabel { Text = "\uF142", VerticalTextAlignment = TextAlignment.Center } };
            actions.SetBinding(DropDownButton.ItemsSourceProperty, "ActionItems");
            return new ViewCell { View = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { toggle, actions } } };
        }

        private static BindingBase Localized(string dict, string text)
        {
            // Looks up the text in the dict dictionary of the BatMobile assembly and returns the
            // binding that the extension provides.
            var loc = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
            return ((IMarkupExtension<BindingBase>)loc).ProvideValue(null);
        }
    }
}
