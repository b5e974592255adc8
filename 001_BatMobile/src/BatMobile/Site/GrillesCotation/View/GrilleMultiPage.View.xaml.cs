/*
 * Builds the grid page's whole UI in code. Toolbar items, two mode buttons and a floating filter
 * button are bound to view-model commands. The view grid hosts a checklist page, with column
 * widths bound to the view model. Localized wraps a localization markup extension so text
 * properties get bindings, and FindResource looks in page resources before application resources.
 */
namespace BatMobile.Site.GrillesCotation.View
{
    using BatMobile.Export;
    using BatMobile.SDK.Controls.FontControls;
    using BatMobile.SDK.Loc;
    using BatMobile.SDK.Utils.Tracking;
    using BatMobile.Site.Plan.Mesure;
    using BatMobile.Skeleton.Framework;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
    using SolbeRia.XForms.SDK.Controls.FontAwesome;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Xaml.Internals;
    using FontAwesomeTypes = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes;

    public partial class GrilleMultiPage : PageSkeleton, ITrackablePage
    {
        private GrilleMultiPage thisPage;
        private AbsoluteLayout MainLayout;
        private Grid mainGrid;
        private Grid viewGrid;
        private ContentButton buttonChecklist;
        private ContentButton buttonPlans;

        /// <summary>
        /// Toolbar items bind through "BindingContext." with source: this; the other controls bind
        /// against the inherited binding context.
        /// </summary>
        private void InitializeComponent()
        {
            var layout = new AbsoluteLayout();
            var mainLayoutGrid = new Grid();
            var viewLayoutGrid = new Grid();
            var checklistButton = new ContentButton();
            var plansButton = new ContentButton();

            thisPage = this;
            MainLayout = layout;
            mainGrid = mainLayoutGrid;
            viewGrid = viewLayoutGrid;
            buttonChecklist = checklistButton;
            buttonPlans = plansButton;

            SetBinding(PositionModeProperty, new Binding("CurrentMode"));
            SetBinding(PtcSelectorOpenedProperty, new Binding("PtcSelector.IsPtcSelectorOpened"));
            SetBinding(CreationWizardOpenedProperty, new Binding("CreationWizardOpened"));
            SetBinding(DragAndDropHandlerEffect.CancelCommandProperty, new Binding("CancelDragAndDropCommand"));
            Resources.Add("GrilleMultiPageModeToIntConverter", new GrilleMultiPageModeToIntConverter());
            Effects.Add(new DragAndDropHandlerEffect());

            // Primary toolbar
            var reservesItem = new SkeletonToolBarItem();
            reservesItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SwitchToReservesCommand", source: this));
            reservesItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0CB");
            reservesItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            ToolBarItemsPrimary.Add(reservesItem);

            var settingsItem = new SkeletonToolBarItem();
            settingsItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("OpenSettingsDrawerCommand", source: this));
            settingsItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0C9");
            settingsItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            settingsItem.SetBinding(SkeletonToolBarItem.ShowCounterProperty, new Binding("BindingContext.SelectedGrilleChantier.ShowFiltersCounter", source: this));
            settingsItem.SetBinding(SkeletonToolBarItem.CounterProperty, new Binding("BindingContext.SelectedGrilleChantier.FiltersCounter", source: this));
            ToolBarItemsPrimary.Add(settingsItem);

            // Secondary toolbar
            var scanItem = new SkeletonToolBarItem();
            scanItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            scanItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(scanItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Skeleton", "qrCodeScanTitle"));
            scanItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.ScanCodeCommand", source: this));
            scanItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            scanItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF029");
            ToolBarItemsSecondary.Add(scanItem);

            var planInfosItem = new SkeletonToolBarItem();
            planInfosItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenPlanInfosCommand", source: this));
            planInfosItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF30F");
            planInfosItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(planInfosItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Skeleton", "informations"));
            planInfosItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            ToolBarItemsSecondary.Add(planInfosItem);

            var distanceItem = new SkeletonToolBarItem();
            distanceItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenMeasureModeCommand", source: this));
            distanceItem.SetValue(SkeletonToolBarItem.CommandParameterProperty, MeasureType.Polyline);
            distanceItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF545");
            distanceItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(distanceItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Business", "measureDistance"));
            distanceItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            distanceItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(distanceItem);

            var areaItem = new SkeletonToolBarItem();
            areaItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenMeasureModeCommand", source: this));
            areaItem.SetValue(SkeletonToolBarItem.CommandParameterProperty, MeasureType.Surface);
            areaItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF5CB");
            areaItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(areaItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Business", "measureArea"));
            areaItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            areaItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(areaItem);

            var legendItem = new SkeletonToolBarItem();
            legendItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenLegendCommand", source: this));
            legendItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF518");
            legendItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(legendItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Skeleton", "legend"));
            legendItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            ToolBarItemsSecondary.Add(legendItem);

            var noteItem = new SkeletonToolBarItem();
            noteItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.PickNoteCommand", source: this));
            noteItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF56E");
            noteItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(noteItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Business", "importNote"));
            noteItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            noteItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(noteItem);

            var reportsItem = new SkeletonToolBarItem();
            reportsItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            reportsItem.SetValue(SkeletonToolBarItem.CommandProperty, ReportsInboxHelper.OpenReportsInboxCommand);
            reportsItem.SetBinding(SkeletonToolBarItem.CommandParameterProperty, new Binding("BindingContext.Chantier.Id", source: this));
            reportsItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized(reportsItem, SkeletonToolBarItem.DescriptionProperty, "Wording.Business", "reportsInbox"));
            reportsItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            reportsItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF310");
            ToolBarItemsSecondary.Add(reportsItem);

            // Main grid
            mainLayoutGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainLayoutGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            mainLayoutGrid.RowSpacing = 0d;
            mainLayoutGrid.ColumnSpacing = 0d;
            AbsoluteLayout.SetLayoutBounds(mainLayoutGrid, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(mainLayoutGrid, AbsoluteLayoutFlags.All);
            mainLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // View grid
            Grid.SetRow(viewLayoutGrid, 0);
            Grid.SetColumn(viewLayoutGrid, 0);
            Grid.SetColumnSpan(viewLayoutGrid, 2);
            viewLayoutGrid.ColumnSpacing = 0d;
            viewLayoutGrid.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("ShouldBeFullView"),
                Value = "True",
                Setters = { new Setter { Property = Grid.RowSpanProperty, Value = 2 } }
            });
            var checklistColumn = new ColumnDefinition();
            checklistColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("ChecklistGridLength"));
            viewLayoutGrid.ColumnDefinitions.Add(checklistColumn);
            var plansColumn = new ColumnDefinition();
            plansColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("PlansGridLength"));
            viewLayoutGrid.ColumnDefinitions.Add(plansColumn);

            var checkListPage = new CheckListPage();
            Grid.SetColumn(checkListPage, 0);
            checkListPage.SetBinding(IsVisibleProperty, new Binding("ChecklistDisplayed"));
            viewLayoutGrid.Children.Add(checkListPage);
            mainLayoutGrid.Children.Add(viewLayoutGrid);

            // Checklist button
            Grid.SetColumn(checklistButton, 0);
            Grid.SetRow(checklistButton, 1);
            checklistButton.SetBinding(IsVisibleProperty, new Binding("ShouldBeFullView", converter: (IValueConverter)FindResource("negateBooleanConverter")));
            checklistButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchPageModeCommand"));
            checklistButton.SetValue(ContentButton.CommandParameterProperty, GrilleMultiPageMode.CheckList);

            var checklistBackground = new ContentView();
            checklistBackground.BackgroundColor = (Color)FindResource("AppColor");
            checklistBackground.Triggers.Add(new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("CurrentMode"),
                Value = GrilleMultiPageMode.Plans,
                Setters = { new Setter { Property = BackgroundColorProperty, Value = FindResource("AppColorLum60") } }
            });

            var checklistLabel = new Label();
            checklistLabel.FontSize = 18;
            checklistLabel.SetBinding(Label.TextProperty, Localized(checklistLabel, Label.TextProperty, "Wording.Business", "pointsDeControle"));
            checklistLabel.TextColor = Color.White;
            checklistLabel.SetBinding(OpacityProperty, new Binding("Opacity", source: checklistButton));
            checklistLabel.VerticalTextAlignment = TextAlignment.Center;
            checklistLabel.HorizontalTextAlignment = TextAlignment.Center;
            checklistLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("CurrentMode"),
                Value = GrilleMultiPageMode.Plans,
                Setters = { new Setter { Property = OpacityProperty, Value = 0.8 } }
            });

            checklistBackground.SetValue(ContentView.ContentProperty, checklistLabel);
            checklistButton.SetValue(ContentView.ContentProperty, checklistBackground);
            mainLayoutGrid.Children.Add(checklistButton);

            // Plans button
            Grid.SetColumn(plansButton, 1);
            Grid.SetRow(plansButton, 1);
            plansButton.SetBinding(IsVisibleProperty, new Binding("ShouldBeFullView", converter: (IValueConverter)FindResource("negateBooleanConverter")));
            plansButton.SetBinding(ContentButton.CommandProperty, new Binding("SwitchPageModeCommand"));
            plansButton.SetValue(ContentButton.CommandParameterProperty, GrilleMultiPageMode.Plans);

            var plansBackground = new ContentView();
            plansBackground.BackgroundColor = (Color)FindResource("AppColor");
            plansBackground.Triggers.Add(new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("CurrentMode"),
                Value = GrilleMultiPageMode.CheckList,
                Setters = { new Setter { Property = BackgroundColorProperty, Value = FindResource("AppColorLum60") } }
            });

            var plansLabel = new Label();
            plansLabel.FontSize = 18;
            plansLabel.SetBinding(Label.TextProperty, Localized(plansLabel, Label.TextProperty, "Wording.Business", "plans"));
            plansLabel.TextColor = Color.White;
            plansLabel.VerticalTextAlignment = TextAlignment.Center;
            plansLabel.HorizontalTextAlignment = TextAlignment.Center;
            plansLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("CurrentMode"),
                Value = GrilleMultiPageMode.CheckList,
                Setters = { new Setter { Property = OpacityProperty, Value = 0.8 } }
            });

            plansBackground.SetValue(ContentView.ContentProperty, plansLabel);
            plansButton.SetValue(ContentView.ContentProperty, plansBackground);
            mainLayoutGrid.Children.Add(plansButton);
            layout.Children.Add(mainLayoutGrid);

            // Delete filter button
            var deleteFilterButton = new FAButton();
            deleteFilterButton.SetBinding(ContentButton.CommandProperty, new Binding("DeleteFilterCommand"));
            deleteFilterButton.SetValue(FAButton.TextAwesomeProperty, "\uF0B0");
            deleteFilterButton.SetValue(FAButton.TextAwesomeColorProperty, Color.White);
            deleteFilterButton.SetValue(FAButton.TextAwesomeSizeProperty, 30d);
            deleteFilterButton.SetValue(FAButton.TextAwesomeLabelTypeProperty, FontAwesomeTypes.Solid);
            deleteFilterButton.SetValue(FAButton.TextAwesomeOffSetProperty, new Thickness(0d));
            deleteFilterButton.SetValue(FAButton.TextAwesomeBackgroundSizeProperty, 60d);
            deleteFilterButton.TextAwesomeBackgroundColor = (Color)FindResource("AppColor");
            deleteFilterButton.SetValue(FAButton.TextAwesomeIsBanProperty, true);
            deleteFilterButton.SetValue(FAButton.TextAwesomeBanLabelTypeProperty, FontAwesomeTypes.Solid);
            deleteFilterButton.SetValue(FAButton.TextAwesomeBanColorProperty, Color.White);
            deleteFilterButton.Margin = new Thickness(20d);
            AbsoluteLayout.SetLayoutBounds(deleteFilterButton, new Rectangle(1d, 1d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(deleteFilterButton, AbsoluteLayoutFlags.PositionProportional);
            deleteFilterButton.Triggers.Add(new Trigger(typeof(FAButton))
            {
                Property = IsEnabledProperty,
                Value = false,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            });
            layout.Children.Add(deleteFilterButton);

            Content = layout;
        }

        private BindingBase Localized(BindableObject target, BindableProperty property, string dict, string text)
        {
            var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
            var services = new XamlServiceProvider();
            // The extension receives the target object, the property and the page's name scope, so
            // it can build a binding for that property.
            services.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { target, this }, property, Xamarin.Forms.Internals.NameScope.GetNameScope(this)));
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(services);
        }

        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Fallback to application-wide resources; a key found in neither dictionary is not
            // caught here.
            return Application.Current.Resources[key];
        }
    }
}
