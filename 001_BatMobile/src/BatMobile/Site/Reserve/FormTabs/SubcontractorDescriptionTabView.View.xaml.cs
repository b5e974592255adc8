/*
 * Builds the subcontractor tab in code: styled state and correction buttons, a comment editor, two
 * photo galleries and a templated field list, all bound by path to the BindingContext.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.SDK.Loc;
using BatMobile.Services;
using BatMobile.Site.Reserve.Edition;

namespace BatMobile.Site.Reserve.FormTabs
{
    public partial class SubcontractorDescriptionTabView : ContentView
    {
        public SubcontractorDescriptionTabView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs LocExtension directly, with a null service provider, to get a localized text
        /// binding from the Wording.Business dictionary.
        /// </summary>
        private static BindingBase Wording(string text)
        {
            var extension = new LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = text };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private void InitializeComponent()
        {
            var appColor = (Color)Application.Current.Resources["AppColor"];

            var fieldNameStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 110d }
                }
            };
            var fieldContentStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            };
            Resources = new ResourceDictionary();
            Resources.Add("fieldName", fieldNameStyle);
            Resources.Add("fieldContent", fieldContentStyle);

            // State and correction buttons
            var disabledTrigger = new Trigger(typeof(Button))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            };
            var buttonStyleBase = new Style(typeof(Button))
            {
                Triggers = { disabledTrigger },
                Setters =
                {
                    new Setter { Property = Button.BorderColorProperty, Value = appColor },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 150d },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            };
            var primaryButtonStyle = new Style(typeof(Button))
            {
                BasedOn = buttonStyleBase,
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = appColor }
                }
            };
            var secondaryButtonStyle = new Style(typeof(Button))
            {
                BasedOn = buttonStyleBase,
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = appColor },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            };

            var actionsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0)
            };
            actionsLayout.Resources.Add("buttonStyleBase", buttonStyleBase);
            actionsLayout.Resources.Add("primaryButtonStyle", primaryButtonStyle);
            actionsLayout.Resources.Add("secondaryButtonStyle", secondaryButtonStyle);

            var stateButtons = new StateRadioButtons { Margin = new Thickness(0, 10, 0, 0) };
            stateButtons.SetBinding(StateRadioButtons.StateValuesProperty, new Binding("StateValues"));
            stateButtons.SetBinding(StateRadioButtons.SelectedStateProperty, new Binding("State"));
            actionsLayout.Children.Add(stateButtons);

            var correctButton = new Button();
            correctButton.SetBinding(Button.CommandProperty, new Binding("CorrectCommand"));
            correctButton.SetBinding(Button.TextProperty, Wording("reservCorrection"));
            correctButton.Style = primaryButtonStyle;
            actionsLayout.Children.Add(correctButton);

            var cancelCorrectionButton = new Button();
            cancelCorrectionButton.SetBinding(Button.CommandProperty, new Binding("CancelCorrectionCommand"));
            cancelCorrectionButton.SetBinding(Button.TextProperty, Wording("reservCorrectionCanceled"));
            cancelCorrectionButton.Style = secondaryButtonStyle;
            actionsLayout.Children.Add(cancelCorrectionButton);

            // Subcontractor comment
            var commentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            var commentTitle = new Label
            {
                Style = fieldNameStyle,
                Margin = new Thickness(0, 0, 0, -4),
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20
            };
            commentTitle.SetBinding(Label.TextProperty, new Binding("SousTraitantCommentaireTitle"));
            commentLayout.Children.Add(commentTitle);

            var commentEditor = new ExtendedEditor();
            commentEditor.SetBinding(Editor.TextProperty, new Binding("SousTraitantCommentaire"));
            commentEditor.TextColor = Color.Black;
            commentEditor.FocusedColor = appColor;
            commentEditor.AutoSize = EditorAutoSizeOption.TextChanges;
            commentEditor.HorizontalOptions = LayoutOptions.FillAndExpand;
            commentEditor.SetValue(ExtendedEditor.MaxHeightProperty, 200d);
            commentEditor.Margin = new Thickness(0);
            commentEditor.VerticalOptions = LayoutOptions.Start;
            commentLayout.Children.Add(commentEditor);

            // Subcontractor photos
            var galleryLayout = new StackLayout
            {
                MinimumHeightRequest = 50,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center
            };
            var subcontractorGallery = new PieceJointeGallery();
            subcontractorGallery.SetBinding(PieceJointeGallery.GetPlanCropInfosActionProperty, new Binding("GetPlanCropInfosAction"));
            subcontractorGallery.SetBinding(PieceJointeGallery.PopupMessageServiceProperty, new Binding(".", source: DisplayPopupService.Instance));
            subcontractorGallery.SetBinding(PieceJointeGallery.DeleteItemCommandProperty, new Binding("DeletePhotoCommand"));
            subcontractorGallery.SetBinding(PieceJointeGallery.AddItemCommandProperty, new Binding("AddPhotoCommand"));
            subcontractorGallery.SetBinding(PieceJointeGallery.AnnotateItemCommandProperty, new Binding("AnnotatePhotoCommand"));
            subcontractorGallery.SetBinding(PieceJointeGallery.OpenItemCommandProperty, new Binding("OpenFullScreenCommand"));
            subcontractorGallery.SetBinding(PieceJointeGallery.IsGalleryEnabledProperty, new Binding("IsEditable"));
            subcontractorGallery.SetBinding(PieceJointeGallery.ItemsProperty, new Binding("STPhotos.View"));
            subcontractorGallery.SetBinding(PieceJointeGallery.ItemSelectedProperty, new Binding("CurrentItemGallery"));
            subcontractorGallery.SetBinding(PieceJointeGallery.IsAnnotatingProperty, new Binding("IsAnnotating"));
            subcontractorGallery.HorizontalOptions = LayoutOptions.Center;
            galleryLayout.Children.Add(subcontractorGallery);

            // Reserve details
            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 5, 0, 5)
            };

            var titleLabel = new Label();
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIntituleEnabled"));
            titleLabel.SetBinding(Label.TextProperty, new Binding("Intitule"));
            titleLabel.IsEnabled = false;
            titleLabel.HorizontalOptions = LayoutOptions.Fill;
            titleLabel.Style = fieldContentStyle;
            titleLabel.FontSize = 16;
            titleLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsIntituleEmpty"),
                Value = true,
                Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic } }
            });
            detailsLayout.Children.Add(titleLabel);

            var otherGallery = new PieceJointeGallery();
            otherGallery.SetBinding(PieceJointeGallery.OpenItemCommandProperty, new Binding("OpenFullScreenCommand"));
            otherGallery.SetValue(PieceJointeGallery.IsGalleryEnabledProperty, false);
            otherGallery.SetBinding(PieceJointeGallery.ItemsProperty, new Binding("NonSTPhotos.View"));
            otherGallery.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNonSTGalleryVisible"));
            otherGallery.SetBinding(PieceJointeGallery.IsAnnotatingProperty, new Binding("IsAnnotating"));
            otherGallery.Margin = new Thickness(0, 5, 0, 5);
            otherGallery.HeightRequest = 150;
            otherGallery.MinimumHeightRequest = 150;
            detailsLayout.Children.Add(otherGallery);

            var fieldsLayout = new StackLayout();
            fieldsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SubcontractorFieldVMs"));
            var fieldTemplateLoader = new FieldTemplate { root = this };
            var fieldTemplate = new DataTemplate(fieldTemplateLoader.LoadDataTemplate);
            BindableLayout.SetItemTemplate(fieldsLayout, fieldTemplate);
            detailsLayout.Children.Add(fieldsLayout);

            var planLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var planTitle = new Label();
            planTitle.SetBinding(Label.TextProperty, Wording("planTitle"));
            planTitle.Style = fieldNameStyle;
            planLayout.Children.Add(planTitle);

            var planName = new Label();
            planName.SetBinding(Label.TextProperty, new Binding("ParentName"));
            planName.IsEnabled = false;
            planName.HorizontalOptions = LayoutOptions.FillAndExpand;
            planName.Style = fieldContentStyle;
            planLayout.Children.Add(planName);
            detailsLayout.Children.Add(planLayout);

            var contentLayout = new StackLayout
            {
                Margin = new Thickness(5, 8, 5, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.Children.Add(actionsLayout);
            contentLayout.Children.Add(commentLayout);
            contentLayout.Children.Add(galleryLayout);
            contentLayout.Children.Add(detailsLayout);

            var frame = new Frame
            {
                Padding = new Thickness(10),
                HasShadow = false,
                CornerRadius = 4f,
                Content = contentLayout
            };

            var scrollView = new ScrollView
            {
                Padding = new Thickness(10),
                Content = frame
            };

            var grid = new Grid();
            grid.Children.Add(scrollView);

            fieldTemplateLoader.parentValues = new object[] { fieldTemplate, fieldsLayout, detailsLayout, contentLayout, frame, scrollView, grid, this };

            Content = grid;
        }
    }
}
