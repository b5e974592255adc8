/*
 * Builds the gallery view in code: it registers styles and a converter in Resources, then lays out
 * a grid with a row of action buttons above an image carousel. Every binding uses this view as its
 * source, so its own properties drive the buttons and carousel. Resources must be filled before
 * CreateActionButton runs, because it looks styles up by key.
 */
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using BatMobile.SDK.Converters;

namespace BatMobile.SDK.Controls.PhotoGallery
{
    public partial class PieceJointeGallery : ContentView
    {
        private PieceJointeGallery thisView;

        private void InitializeComponent()
        {
            thisView = this;

            var selectPicStyle = new Style(typeof(RoundedButton))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d },
                    new Setter { Property = RoundedButton.BackgroundColorProperty, Value = GetApplicationResource("AppColor") },
                    new Setter { Property = RoundedButton.RadiusProperty, Value = new CornerRadius(5) },
                    new Setter { Property = ContentButton.ClickedBackgroundColorProperty, Value = GetApplicationResource("AppColorLum030") }
                }
            };

            var plusIconStyle = new Style(typeof(AwesomeLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.TextProperty, Value = "\uF067" },
                    new Setter { Property = AbsoluteLayout.LayoutBoundsProperty, Value = new Rectangle(0.82, 0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize) },
                    new Setter { Property = AbsoluteLayout.LayoutFlagsProperty, Value = AbsoluteLayoutFlags.PositionProportional },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.FontSizeProperty, Value = 10d },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }
                }
            };

            var iconStyle = new Style(typeof(AwesomeLabel))
            {
                Setters =
                {
                    new Setter { Property = AbsoluteLayout.LayoutBoundsProperty, Value = new Rectangle(0.45, 0.55, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize) },
                    new Setter { Property = AbsoluteLayout.LayoutFlagsProperty, Value = AbsoluteLayoutFlags.PositionProportional },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }
                }
            };

            Resources = new ResourceDictionary
            {
                { "SelectPicStyleBis", selectPicStyle },
                { "buttonPlusIcon", plusIconStyle },
                { "buttonIcon", iconStyle },
                { "negateBooleanConverter", new NegateBooleanConverter() }
            };

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };

            var buttonBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Margin = new Thickness(0, 0, 0, 5)
            };
            Grid.SetRow(buttonBar, 0);
            buttonBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("CommandCanExecute", source: thisView));

            buttonBar.Children.Add(CreateActionButton("TakePhotoCommand", "\uF030"));
            buttonBar.Children.Add(CreateActionButton("PickPhotoCommand", "\uF03E"));

            var planCropButton = CreateActionButton("PlanCropCommand", "\uF279");
            planCropButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlanCropEnabled", source: thisView));
            buttonBar.Children.Add(planCropButton);

            buttonBar.Children.Add(CreateActionButton("WhiteAnnotCommand", "\uF304"));

            grid.Children.Add(buttonBar);

            var carousel = new ImageCarouselSelector();
            Grid.SetRow(carousel, 1);
            carousel.SetBinding(ImageCarouselSelector.AnnotItemCommandProperty, new Binding("AnnotItemCommand", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.DeleteItemCommandProperty, new Binding("DeleteItemCommand", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.IsCarouselEnabledProperty, new Binding("IsGalleryEnabled", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.ItemSelectedProperty, new Binding("ItemSelected", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.ItemsProperty, new Binding("Items", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.OpenItemCommandProperty, new Binding("OpenItemCommand", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.SelectedItemCommandProperty, new Binding("SelectedItemCommand", source: thisView));
            carousel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.ImageLoaderColorProperty, new Binding("ImageLoaderColor", source: thisView));
            carousel.HorizontalOptions = LayoutOptions.Fill;
            carousel.VerticalOptions = LayoutOptions.Fill;
            carousel.SetBinding(ImageCarouselSelector.GalleryModeProperty, new Binding("GalleryMode", source: thisView));
            carousel.SetBinding(ImageCarouselSelector.HorizontalScrollHeightProperty, new Binding("HorizontalScrollHeight", source: thisView));
            grid.Children.Add(carousel);

            Content = grid;
        }

        private RoundedButton CreateActionButton(string commandPath, string iconText)
        {
            var iconLayout = new AbsoluteLayout();
            iconLayout.Children.Add(new AwesomeLabel { Style = (Style)Resources["buttonIcon"], Text = iconText });
            iconLayout.Children.Add(new AwesomeLabel { Style = (Style)Resources["buttonPlusIcon"] });

            var button = new RoundedButton
            {
                Style = (Style)Resources["SelectPicStyleBis"],
                BackgroundColor = (Color)GetApplicationResource("AppColor")
            };
            // The source is this view, so commandPath names one of its properties, not a property
            // of the BindingContext.
            button.SetBinding(ContentButton.CommandProperty, new Binding(commandPath, source: thisView));
            button.SetValue(ContentView.ContentProperty, iconLayout);
            return button;
        }

        /// <summary>
        /// Application.Current must already exist when this runs, and the key must be present, or
        /// the lookup fails.
        /// </summary>
        private static object GetApplicationResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
