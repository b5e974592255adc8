/*
 * Builds the checklist view in code: a header with the selected grid's name and completion, three
 * bulk-marking buttons, a list of checklist rows and a save button. Each row's template is chosen
 * by a selector that picks among piece, sub-piece and control-point templates. Every binding
 * resolves against the inherited BindingContext, which must expose SelectedGrilleChantier,
 * IsNotLoading, SaveChecklistCommand and CheckAllSelectedPointsControleCommand. The bulk buttons
 * all share one command and differ only in the ConformeValue they pass.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Site.GrillesCotation.Pieces;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.Forms.Core;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.SDK.Loc;
using System.Runtime.CompilerServices;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.SDK.Utils;
using Stubble.Core.Builders;
using Stubble.Core.Settings;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;

namespace BatMobile.Site.GrillesCotation.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListPage : ContentView
    {
        private ContentView Page;
        private ContentButton conformeButtonBulk;
        private ContentButton nonconformeButtonBulk;
        private ContentButton indisponibleButtonBulk;
        private Xamarin.Forms.CollectionView mainView;

        /// <summary>
        /// Backed by ItemToScrollToProperty, which InitializeComponent binds two-way to the view
        /// model's ItemToScrollTo.
        /// </summary>
        public PointControleChantierViewModel ItemToScrollTo
        {
            get
            {
                return (PointControleChantierViewModel) GetValue(ItemToScrollToProperty);
            }
            set
            {
                SetValue(ItemToScrollToProperty,value);
            }
        }
        void OnPieceChecked(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Builds the visual tree by hand. The shared button style sets opacity 0.2, so a bulk
        /// button looks dimmed until one of its triggers changes that.
        /// </summary>
        private void InitializeComponent()
        {
            Page = this;

            var conformeButtonStyle = new Style(typeof(ContentButton));
            conformeButtonStyle.Setters.Add(new Setter { Property = HorizontalOptionsProperty, Value = LayoutOptions.Center });
            conformeButtonStyle.Setters.Add(new Setter { Property = VerticalOptionsProperty, Value = LayoutOptions.Center });
            conformeButtonStyle.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.Transparent });
            conformeButtonStyle.Setters.Add(new Setter { Property = ContentButton.ClickedBackgroundColorProperty, Value = Color.Transparent });
            conformeButtonStyle.Setters.Add(new Setter { Property = OpacityProperty, Value = 0.2 });
            conformeButtonStyle.Setters.Add(new Setter { Property = MarginProperty, Value = new Thickness(2d, 0d) });

            var pieceTemplate = new DataTemplate(LoadDataTemplate);
            var souspieceTemplate = CreateSousPieceHeaderTemplate();
            var pointcontroleTemplate = new DataTemplate(new PointControleTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate);

            var listDataTemplateSelector = new ChecklistDataTemplateSelector
            {
                PieceTitleTemplate = pieceTemplate,
                SousPieceTitleTemplate = souspieceTemplate,
                PointControleTemplate = pointcontroleTemplate
            };

            var resources = new ResourceDictionary();
            resources.Add("conformeButton", conformeButtonStyle);
            resources.Add("pieceTemplate", pieceTemplate);
            resources.Add("souspieceTemplate", souspieceTemplate);
            resources.Add("pointcontroleTemplate", pointcontroleTemplate);
            resources.Add("listDataTemplateSelector", listDataTemplateSelector);
            Resources = resources;

            SetBinding(ItemToScrollToProperty, new Binding("ItemToScrollTo", BindingMode.TwoWay));

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });

            var subTitleStyle = new Style(typeof(Label));
            subTitleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            subTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            subTitleStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });

            var gridResources = new ResourceDictionary();
            gridResources.Add("Title", titleStyle);
            gridResources.Add("SubTitle", subTitleStyle);

            var mainGrid = new Grid
            {
                Resources = gridResources,
                BackgroundColor = GetResourceColor("AppColor15Lum20"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var headerGrid = new Grid
            {
                Margin = new Thickness(2d, 0d, 0d, 0d),
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);

            var nameLabel = new Label
            {
                Style = titleStyle,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "SelectedGrilleChantier.Nom");
            headerGrid.Children.Add(nameLabel);

            var completionLabel = new Label
            {
                Style = titleStyle,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(completionLabel, 1);
            completionLabel.SetBinding(Label.TextProperty, new Binding("SelectedGrilleChantier.Completion", stringFormat: " - {0}"));
            headerGrid.Children.Add(completionLabel);

            mainGrid.Children.Add(headerGrid);

            var bulkButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(bulkButtons, 0);
            Grid.SetColumn(bulkButtons, 1);
            bulkButtons.SetBinding(IsVisibleProperty, "IsNotLoading");

            conformeButtonBulk = CreateBulkButton(conformeButtonStyle, ConformeValue.Conforme,
                "SelectedGrilleChantier.ConformeAll", "\uF058", "ValidatedColor");
            conformeButtonBulk.StyleId = "conformeButtonBulk";
            bulkButtons.Children.Add(conformeButtonBulk);

            nonconformeButtonBulk = CreateBulkButton(conformeButtonStyle, ConformeValue.NonConforme,
                "SelectedGrilleChantier.NonConformeAll", "\uF057", "RaisedColor");
            nonconformeButtonBulk.StyleId = "nonconformeButtonBulk";
            bulkButtons.Children.Add(nonconformeButtonBulk);

            indisponibleButtonBulk = CreateBulkButton(conformeButtonStyle, ConformeValue.SansObjet,
                "SelectedGrilleChantier.SansObjetAll", "\uF056", "AbortedDarkColor");
            indisponibleButtonBulk.StyleId = "indisponibleButtonBulk";
            bulkButtons.Children.Add(indisponibleButtonBulk);

            mainGrid.Children.Add(bulkButtons);

            mainView = new Xamarin.Forms.CollectionView
            {
                StyleId = "mainView",
                Margin = new Thickness(0d),
                BackgroundColor = Color.Transparent,
                ItemTemplate = listDataTemplateSelector,
                SelectionMode = SelectionMode.None
            };
            Grid.SetRow(mainView, 1);
            Grid.SetColumn(mainView, 0);
            Grid.SetColumnSpan(mainView, 2);
            mainView.SetBinding(ItemsView.ItemsSourceProperty, "SelectedGrilleChantier.ListElements");
            mainGrid.Children.Add(mainView);

            var saveButton = new Button
            {
                TextColor = Color.White,
                BackgroundColor = GetResourceColor("AppColor"),
                Margin = new Thickness(0d, 5d),
                HeightRequest = 40,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(saveButton, 2);
            Grid.SetColumn(saveButton, 0);
            Grid.SetColumnSpan(saveButton, 2);
            saveButton.SetBinding(Button.CommandProperty, "SaveChecklistCommand");
            var saveText = new LocExtension
            {
                Dict = "Wording.Skeleton",
                Assembly = "BatMobile",
                Text = "saveAction"
            };
            saveButton.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)saveText).ProvideValue(null));
            mainGrid.Children.Add(saveButton);

            Content = mainGrid;
        }

        private static ContentButton CreateBulkButton(Style style, ConformeValue value, string allPath, string icon, string colorKey)
        {
            var button = new ContentButton
            {
                Style = style
            };
            // OneTime binding reads the command from the view model rather than tracking later
            // changes.
            button.SetBinding(ContentButton.CommandProperty,
                new Binding("CheckAllSelectedPointsControleCommand", BindingMode.OneTime));
            // The ConformeValue reaches the shared command as its parameter, so that one command
            // serves all three buttons.
            button.SetValue(ContentButton.CommandParameterProperty, value);

            // Sets opacity to 1 when the view model's matching flag, such as
            // SelectedGrilleChantier.ConformeAll, is true.
            var allTrigger = new DataTrigger(typeof(ContentButton))
            {
                Binding = new Binding(allPath),
                Value = "True"
            };
            allTrigger.Setters.Add(new Setter { Property = OpacityProperty, Value = 1d });
            button.Triggers.Add(allTrigger);

            // Dims a disabled button to 0.05, below the style's 0.2.
            var disabledTrigger = new DataTrigger(typeof(ContentButton))
            {
                Binding = new Binding("IsEnabled", source: button),
                Value = "False"
            };
            disabledTrigger.Setters.Add(new Setter { Property = OpacityProperty, Value = 0.05 });
            button.Triggers.Add(disabledTrigger);

            var iconLabel = new AwesomeLabel
            {
                Text = icon,
                TextColor = GetResourceColor(colorKey),
                FontSize = 35,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            iconLabel.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            button.SetValue(ContentView.ContentProperty, iconLabel);

            return button;
        }

        private static Color GetResourceColor(string key)
        {
            // A missing key or a resource that is not a Color throws here while the layout is
            // being built.
            return (Color) Application.Current.Resources[key];
        }
    }
}
