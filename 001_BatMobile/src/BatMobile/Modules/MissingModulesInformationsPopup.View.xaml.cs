/*
 * Builds the whole popup layout in code. It shows a framed list of missing modules, optional
 * notices toggled by NeedObvobexSpecificMessage and NeedBOSpecificMessage, an intro, three
 * bulleted info lines that each end in a link, a website line and a close button. Translated texts
 * come in as bindings from Wording, URLs from Setting, and colors and styles from application
 * resources through AppResource. The finished stack is set as MainContentProperty at the end.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using BatMobile.Utils;
using BatMobile.Resources;
using BatMobile.SDK.Loc;
using StackItemsControl = BatMobile.SDK.Controls.StackItemsControl;
using HyperlinkSpan = BatMobile.SDK.Controls.HyperlinkSpan;
using Style = Xamarin.Forms.Style;

namespace BatMobile.Modules
{
    /// <summary>
    /// Une popup pour afficher les modules manquants
    /// </summary>
    public partial class MissingModulesInformationsPopup : TemplatedPopupPage
    {
        #region Private Fields

        private const string BusinessWording = "Wording.Business";
        private const string SkeletonWording = "Wording.Skeleton";
        private const string LightBlackTextColorKey = "LightBlackTextColor";

        /// <summary>
        /// Holds this page so the close button can bind CloseCommand on the popup itself rather
        /// than on the binding context.
        /// </summary>
        private MissingModulesInformationsPopup popup;
        private StackItemsControl modulesList;

        #endregion

        #region Constructors
        #endregion

        #region Lifecycle
        #endregion

        #region Public Functions
        #endregion

        #region Override / Protected functions
        #endregion

        #region Private/Internal functions

        /// <summary>
        /// Construit le contenu de la popup
        /// </summary>
        private void InitializeComponent()
        {
            popup = this;

            SetValue(ActionTypeProperty, TemplatedPopupActionType.None);
            SetBinding(PopupTitleProperty, Wording(BusinessWording, "missingModulesTitle"));
            SetValue(PopupTitleMarginProperty, new Thickness(0, 10));
            if (Device.Idiom == TargetIdiom.Phone)
                PopupWidth = 320;
            else if (Device.Idiom == TargetIdiom.Tablet)
                PopupWidth = 350;

            var lightBlack = AppResource<Color>(LightBlackTextColorKey);

            // Liste des modules manquants
            modulesList = new StackItemsControl();
            modulesList.SetBinding(StackItemsControl.ItemsSourceProperty, new Binding("MissingModules"));
            modulesList.SetValue(StackLayout.SpacingProperty, 0d);
            modulesList.SetValue(StackItemsControl.ItemTemplateProperty, new DataTemplate(BuildModuleItemView));

            var modulesFrame = new PancakeView
            {
                Margin = new Thickness(5, 0),
                BackgroundColor = Color.FromRgb(250, 250, 250),
                Border = new Border { Color = lightBlack, Thickness = 2 },
                CornerRadius = new CornerRadius(2),
                ControlTemplate = new ControlTemplate(BuildModulesFrameContent),
                Content = modulesList
            };

            // Messages spécifiques
            var specificGrid = new Grid
            {
                Margin = new Thickness(10, -12, 10, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(12) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 2,
                RowSpacing = 2
            };
            specificGrid.Resources.Add(new Style(typeof(AwesomeLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = lightBlack },
                    new Setter { Property = Label.FontSizeProperty, Value = 10d },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });
            specificGrid.Resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 8d },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });

            var obvobexIcon = new AwesomeLabel { AwesomeType = FontAwesomeTypes.Regular, Text = "\uF05A" };
            obvobexIcon.SetBinding(IsVisibleProperty, new Binding("NeedObvobexSpecificMessage"));
            specificGrid.Children.Add(obvobexIcon, 0, 0);

            var obvobexLabel = new Label();
            obvobexLabel.SetBinding(IsVisibleProperty, new Binding("NeedObvobexSpecificMessage"));
            obvobexLabel.SetBinding(Label.TextProperty, Wording(BusinessWording, "missingModulesObvobexSpecificMessage"));
            specificGrid.Children.Add(obvobexLabel, 1, 0);

            var boIcon = new AwesomeLabel { AwesomeType = FontAwesomeTypes.Regular, Text = "\uF390" };
            boIcon.SetBinding(IsVisibleProperty, new Binding("NeedBOSpecificMessage"));
            specificGrid.Children.Add(boIcon, 0, 1);

            var boLabel = new Label();
            boLabel.SetBinding(IsVisibleProperty, new Binding("NeedBOSpecificMessage"));
            boLabel.SetBinding(Label.TextProperty, Wording(BusinessWording, "missingModulesBOLicenceWindows"));
            specificGrid.Children.Add(boLabel, 1, 1);

            // Introduction
            var introLabel = new Label
            {
                Padding = new Thickness(10, 0),
                FontSize = 13,
                TextColor = lightBlack
            };
            introLabel.SetBinding(Label.TextProperty, Wording(BusinessWording, "missingModulesIntro"));

            // Liste des informations
            var infoGrid = new Grid
            {
                Padding = new Thickness(15, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            infoGrid.Resources.Add(new Style(typeof(AwesomeLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.TextProperty, Value = "\uF111" },
                    new Setter { Property = Label.TextColorProperty, Value = lightBlack },
                    new Setter { Property = Label.FontSizeProperty, Value = 5d },
                    new Setter { Property = AwesomeLabel.AwesomeTypeProperty, Value = FontAwesomeTypes.Solid },
                    new Setter { Property = Label.PaddingProperty, Value = new Thickness(0, 6, 0, 0) },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });
            infoGrid.Resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = lightBlack },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d }
                }
            });

            // Espace d'administration des modules
            infoGrid.Children.Add(new AwesomeLabel(), 0, 0);
            var spaceLink = new HyperlinkSpan();
            spaceLink.SetBinding(Span.TextProperty, Wording(BusinessWording, "missingModulesInfoSpaceLink"));
            spaceLink.SetValue(HyperlinkSpan.UrlProperty, EnvironmentStrings.ModulesAdministrationLink);
            infoGrid.Children.Add(new Label { FormattedText = InfoText("missingModulesInfoSpace", spaceLink) }, 1, 0);

            // Profils du site
            infoGrid.Children.Add(new AwesomeLabel(), 0, 1);
            var profilesLink = new HyperlinkSpan();
            profilesLink.SetBinding(Span.TextProperty, Wording(BusinessWording, "missingModulesInfoProfilesLink"));
            profilesLink.SetBinding(HyperlinkSpan.UrlProperty, new Binding("Site.Id", stringFormat: EnvironmentStrings.SiteAdministrationLink));
            infoGrid.Children.Add(new Label { FormattedText = InfoText("missingModulesInfoProfiles", profilesLink) }, 1, 1);

            // Licences
            infoGrid.Children.Add(new AwesomeLabel(), 0, 2);
            var licensesLink = new HyperlinkSpan();
            licensesLink.SetBinding(Span.TextProperty, Wording(BusinessWording, "missingModulesInfoLicensesLink"));
            licensesLink.SetValue(HyperlinkSpan.UrlProperty, Setting(AppSetting.LicencesAppUrl));
            infoGrid.Children.Add(new Label { FormattedText = InfoText("missingModulesInfoLicenses", licensesLink) }, 1, 2);

            var scrolledContent = new StackLayout { Spacing = 15 };
            scrolledContent.Children.Add(modulesFrame);
            scrolledContent.Children.Add(specificGrid);
            scrolledContent.Children.Add(introLabel);
            scrolledContent.Children.Add(infoGrid);

            var scrollView = new ExtendedScrollView { Content = scrolledContent };

            // Site web
            var webSiteText = new Span();
            webSiteText.SetBinding(Span.TextProperty, Wording(BusinessWording, "missingModulesWebSite"));
            var webSiteLink = new HyperlinkSpan();
            webSiteLink.SetValue(Span.TextProperty, Setting(AppSetting.WebSiteAlias));
            webSiteLink.SetValue(HyperlinkSpan.UrlProperty, Setting(AppSetting.WebSite));
            var webSiteLabel = new Label
            {
                Padding = new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = lightBlack,
                FormattedText = new FormattedString { Spans = { webSiteText, webSiteLink } }
            };

            // Bouton de fermeture
            var closeButton = new Button
            {
                Style = AppResource<Style>("PopupButton")
            };
            closeButton.SetBinding(Button.CommandProperty, new Binding("CloseCommand", source: popup));
            closeButton.SetBinding(Button.TextProperty, Wording(SkeletonWording, "closeButton"));

            var mainContent = new StackLayout { Spacing = 20 };
            mainContent.Children.Add(scrollView);
            mainContent.Children.Add(webSiteLabel);
            mainContent.Children.Add(closeButton);

            SetValue(MainContentProperty, mainContent);
        }

        /// <summary>
        /// Construit un texte d'information suivi de son lien
        /// </summary>
        private static FormattedString InfoText(string textKey, HyperlinkSpan link)
        {
            var text = new Span();
            text.SetBinding(Span.TextProperty, Wording(BusinessWording, textKey));
            // A span for "." follows the link, so each info line reads as translated text, then
            // link text, then a period.
            return new FormattedString { Spans = { text, link, new Span { Text = "." } } };
        }

        /// <summary>
        /// Renvoie le binding d'un libellé traduit
        /// </summary>
        private static BindingBase Wording(string dict, string key)
        {
            var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = key };
            // The extension is evaluated outside XAML with no service provider. It returns the
            // binding for key in dict.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        /// <summary>
        /// Renvoie la valeur d'un paramètre applicatif
        /// </summary>
        private static string Setting(AppSetting setting)
        {
            var extension = new AppSettingsExtension { Setting = setting };
            // Read once while the layout is built, so later changes to the setting do not reach
            // these links.
            return ((IMarkupExtension<string>)extension).ProvideValue(null);
        }

        /// <summary>
        /// Renvoie une ressource de l'application
        /// </summary>
        private static T AppResource<T>(string key)
        {
            // The cast fails if the resource under key is not of type T.
            return (T)Application.Current.Resources[key];
        }

        #endregion
    }
}
