/*
 * Builds the description tab in code: shared styles and field templates feed a template selector,
 * and the status picker, template button, fields list and photo gallery stack inside a scrolling
 * frame.
 */
using System.Reflection;
using BatMobile.Site.Reserve.Forms;
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescriptionTabView : ContentView
    {
        private DescriptionTabView ResPage;
        private Grid mainGrid;

        #region Methods
        /// <summary>
        /// Resources are assigned before the controls are created, so the fields list can use the
        /// template selector built from those registered templates.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ResourceDictionary();
            resources.Add("negateBooleanConverter", new BatMobile.SDK.Converters.NegateBooleanConverter());

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Black });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnPlatform<double> { Android = 45d, iOS = 45d } });
            resources.Add(entryStyle);

            var comboBoxStyle = new Style(typeof(BatMobile.SDK.Controls.FilterableComboBox));
            comboBoxStyle.Setters.Add(new Setter { Property = BatMobile.SDK.Controls.FilterableComboBoxBase.ItemBackgroundColorProperty, Value = Color.LightGray });
            comboBoxStyle.Setters.Add(new Setter { Property = BatMobile.SDK.Controls.FilterableComboBoxBase.ExpansionHeightProperty, Value = 200d });
            comboBoxStyle.Setters.Add(new Setter { Property = BatMobile.SDK.Controls.FilterableComboBoxBase.SelectedTextColorProperty, Value = Application.Current.Resources["AppColor"] });
            resources.Add(comboBoxStyle);

            var multipleStringListStyle = new Style(typeof(BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices.MultipleStringListFieldTemplate));
            multipleStringListStyle.Setters.Add(new Setter { Property = BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices.MultipleStringListFieldTemplate.ExpansionHeightProperty, Value = 200d });
            resources.Add(multipleStringListStyle);

            var datePickerStyle = new Style(typeof(DatePicker));
            datePickerStyle.Setters.Add(new Setter { Property = DatePicker.TextColorProperty, Value = Color.Black });
            datePickerStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            datePickerStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnPlatform<double> { Android = 45d, iOS = 45d } });
            resources.Add(datePickerStyle);

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add(labelStyle);

            var entrepriseTemplate = EntrepriseTemplate;
            resources.Add("entrepriseTemplate", entrepriseTemplate);
            var lotTemplate = LotTemplate;
            resources.Add("lotTemplate", lotTemplate);
            var etapeTemplate = EtapeTemplate;
            resources.Add("etapeTemplate", etapeTemplate);
            var localisationTemplate = LocalisationTemplate;
            resources.Add("localisationTemplate", localisationTemplate);
            var intituleTemplate = CreateIntituleFieldTemplate();
            resources.Add("intituleTemplate", intituleTemplate);
            var observationTemplate = CreateObservationFieldTemplate();
            resources.Add("observationTemplate", observationTemplate);
            var dateButoirTemplate = CreateDateButoirFieldTemplate();
            resources.Add("dateButoirTemplate", dateButoirTemplate);
            var priorityTemplate = CreatePriorityFieldTemplate();
            resources.Add("priorityTemplate", priorityTemplate);
            var dateTemplate = DateFieldDataTemplate;
            resources.Add("dateTemplate", dateTemplate);
            var openStringListTemplate = OpenStringListFieldDataTemplate;
            resources.Add("openStringListTemplate", openStringListTemplate);
            var multipleStringListTemplate = MultipleStringListFieldDataTemplate;
            resources.Add("multipleStringListTemplate", multipleStringListTemplate);
            var stringListFieldTemplate = StringListFieldDataTemplate;
            resources.Add("stringListFieldTemplate", stringListFieldTemplate);

            var fieldsTemplateSelector = new FieldsTemplateSelector {
                DateTemplate = dateTemplate,
                OpenStringListTemplate = openStringListTemplate,
                MultipleStringListTemplate = multipleStringListTemplate,
                StringListTemplate = stringListFieldTemplate,
                ObservationTemplate = observationTemplate,
                LocalisationTemplate = localisationTemplate,
                IntituleTemplate = intituleTemplate,
                EtapeTemplate = etapeTemplate,
                EntrepriseTemplate = entrepriseTemplate,
                LotTemplate = lotTemplate,
                DateButoirTemplate = dateButoirTemplate,
                PriorityTemplate = priorityTemplate
            };
            resources.Add("fieldsTemplateSelector", fieldsTemplateSelector);
            Resources = resources;

            var statusSelector = new BatMobile.SDK.Controls.Selector();
            statusSelector.SetValue(BatMobile.SDK.Controls.Selector.MultipleSelectionEnabledProperty, false);
            statusSelector.SetValue(BatMobile.SDK.Controls.Selector.EmptyUniqueSelectionEnabledProperty, false);
            statusSelector.SetBinding(BatMobile.SDK.Controls.Selector.ItemsSourceProperty, "ColorsStatus");
            statusSelector.SetBinding(BatMobile.SDK.Controls.Selector.ItemSelectedProperty, "ColorStatusSelected");
            statusSelector.SetBinding(VisualElement.IsEnabledProperty, "ElementFormViewModel.IsEditable");
            statusSelector.HorizontalOptions = LayoutOptions.Center;
            statusSelector.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Center);
            statusSelector.SetValue(BatMobile.SDK.Controls.Selector.ItemTemplateProperty, CreateShapeItemTemplate());

            var statusLabel = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 15d
            };
            statusLabel.SetBinding(Label.TextProperty, "ColorStatusSelectedTitle");
            statusLabel.SetBinding(Label.TextColorProperty, "ColorStatusSelectedColor");
            var emptyTitleTrigger = new Trigger(typeof(Label)) { Property = Label.TextProperty, Value = "" };
            emptyTitleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            statusLabel.Triggers.Add(emptyTitleTrigger);

            var statusLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            statusLayout.Children.Add(statusSelector);
            statusLayout.Children.Add(statusLabel);

            var templateIcon = new AwesomeLabel {
                FontSize = 20d,
                Text = "\uF15C",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            templateIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            Grid.SetColumn(templateIcon, 0);

            var templateNameLabel = new Label { FontAttributes = FontAttributes.None };
            templateNameLabel.SetBinding(Label.TextProperty, "AuditFormTemplateName");
            Grid.SetColumn(templateNameLabel, 1);

            var editIcon = new AwesomeLabel {
                FontSize = 20d,
                Text = "\uF304",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            editIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            Grid.SetColumn(editIcon, 2);

            var templateGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(25d) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(25d) }
                },
                ColumnSpacing = 5d
            };
            templateGrid.Children.Add(templateIcon);
            templateGrid.Children.Add(templateNameLabel);
            templateGrid.Children.Add(editIcon);

            var templateButton = new ContentButton {
                Padding = new Thickness(10d),
                ClickedBackgroundColor = (Color)Application.Current.Resources["AppColor15Lum20"],
                IsClippedToBounds = true
            };
            templateButton.SetBinding(ContentButton.CommandProperty, "ModifyAuditFormTemplateCommand");
            templateButton.Content = templateGrid;

            var templateFrame = new Frame {
                CornerRadius = 3f,
                BorderColor = Color.Gray,
                BackgroundColor = Color.White,
                Padding = new Thickness(0d)
            };
            templateFrame.SetBinding(VisualElement.IsEnabledProperty, "ElementFormViewModel.IsEditable");
            var disabledFrameTrigger = new Trigger(typeof(Frame)) { Property = VisualElement.IsEnabledProperty, Value = false };
            disabledFrameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = new SolidColorBrush(Color.FromHex("#EFEFEF")) });
            templateFrame.Triggers.Add(disabledFrameTrigger);
            templateFrame.Content = templateButton;

            var fieldsControl = new BatMobile.SDK.Controls.StackItemsControl();
            fieldsControl.SetValue(StackLayout.SpacingProperty, 15d);
            fieldsControl.ItemTemplate = fieldsTemplateSelector;
            fieldsControl.SetBinding(BatMobile.SDK.Controls.StackItemsControl.ItemsSourceProperty, "FieldsVMs");

            var photosLabel = new Label();
            var photosText = new BatMobile.SDK.Loc.LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = "photos" };
            photosLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)photosText).ProvideValue(null));

            var gallery = new BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery();
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.AddItemCommandProperty, "AddPhotoCommand");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.AnnotateItemCommandProperty, "AnnotatePhotoCommand");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.DeleteItemCommandProperty, "DeletePhotoCommand");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.OpenItemCommandProperty, "OpenFullScreenCommand");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.GetPlanCropInfosActionProperty, "GetPlanCropInfosAction");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.IsAnnotatingProperty, "ElementFormViewModel.IsAnnotating");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.IsGalleryEnabledProperty, "ElementFormViewModel.IsEditable");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.ItemSelectedProperty, "CurrentItemGallery");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.ItemsProperty, "Photos");
            gallery.SetBinding(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.PopupMessageServiceProperty, new Binding(".", source: BatMobile.Services.DisplayPopupService.Instance));
            gallery.SetValue(BatMobile.SDK.Controls.PhotoGallery.PieceJointeGallery.GalleryModeProperty, BatMobile.SDK.Controls.PhotoGallery.GalleryMode.Grid);

            var photosLayout = new StackLayout { Orientation = StackOrientation.Vertical, MinimumHeightRequest = 50d };
            photosLayout.Children.Add(photosLabel);
            photosLayout.Children.Add(gallery);

            var contentLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 15d };
            contentLayout.Children.Add(statusLayout);
            contentLayout.Children.Add(templateFrame);
            contentLayout.Children.Add(fieldsControl);
            contentLayout.Children.Add(photosLayout);

            var contentFrame = new Frame {
                Padding = new Thickness(10d),
                HasShadow = false,
                CornerRadius = 4f,
                Content = contentLayout
            };

            var scrollView = new ScrollView {
                Padding = new Thickness(10d),
                Content = contentFrame
            };

            var grid = new Grid();
            grid.Children.Add(scrollView);

            ResPage = this;
            mainGrid = grid;
            Content = grid;
        }
        #endregion
    }
}
