/*
 * Builds the delivery tab's view tree in code: two person sections, one for representation and one
 * for assistance, then a mail-consent check, then a list of complementary items with an add button
 * and an empty-state label. Every control binds to a path on the inherited BindingContext, and all
 * texts are localized bindings. Resources is assigned before any Resource call, because every
 * style and converter lookup reads it first.
 */
using BatMobile.SDK.Loc;


using SelmeRia;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.Buttons;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;



using SolbeRia.Forms.Core;
using Humanizer;

using static BatMobile.SDK.Controls.StackItemsControl;
using BatMobile.SDK.Controls;

namespace BatMobile.Site.Obvobex.Livraison
{
    public partial class LivraisonTabView : ContentView
    {
        /// <summary>
        /// Kept as a field so each item view built by the template receives this list as a parent
        /// value.
        /// </summary>
        StackItemsControl itemsList;
        LivraisonTabView livraisonTab;

        private void InitializeComponent()
        {
            livraisonTab = this;
            // The tab answers to its name, as x:Name does on a XAML root, for the rows' lookups.
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("livraisonTab", this);

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new TabStyles());
            Resources = resources;

            var mainStack = new StackLayout { Style = Resource<Style>("mainStack") };

            mainStack.Children.Add(CreatePersonSection("SwitchIsRepresentedCommand", "IsRepresented", "representation", "RepresentantName", "RepresentantFonction"));
            mainStack.Children.Add(CreatePersonSection("SwitchIsAssistedCommand", "IsAssisted", "assistance", "AssistantName", "AssistantFonction"));

            var mailSection = new StackLayout { Style = Resource<Style>("subStack") };
            var mailTitle = new Label { Style = Resource<Style>("title") };
            mailTitle.SetBinding(Label.TextProperty, Localized("Wording.Business", "obvobexDeliveryMailSending"));
            mailSection.Children.Add(mailTitle);
            mailSection.Children.Add(CreateCheckButton("SwitchOwnerEmailReceptionAgreementCommand", "OwnerEmailReceptionAgreement", "obvobexDeliveryOwnerMailAgreement", "subtitle", true));
            mainStack.Children.Add(mailSection);

            var complements = new StackLayout { Style = Resource<Style>("subStack") };
            var complementsTitle = new Label { Style = Resource<Style>("title") };
            complementsTitle.SetBinding(Label.TextProperty, Localized("Wording.Business", "complements"));
            complements.Children.Add(complementsTitle);

            var addLabel = new Label { TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
            addLabel.SetBinding(Label.TextProperty, Localized("Wording.Business", "addNewComplement"));
            var addButton = new ContentButton { Style = Resource<Style>("addToListButton"), Content = addLabel };
            addButton.SetBinding(ContentButton.CommandProperty, "InfosComplementairesVM.AddInfoComplementaireCommand");
            complements.Children.Add(addButton);

            itemsList = new StackItemsControl();
            itemsList.SetBinding(StackItemsControl.ItemsSourceProperty, "InfosComplementairesVM.InfosComplementaires");
            itemsList.SetValue(StackLayout.SpacingProperty, 0d);
            AbsoluteLayout.SetLayoutBounds(itemsList, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(itemsList, AbsoluteLayoutFlags.All);
            itemsList.SetValue(StackItemsControl.ItemTemplateProperty, new DataTemplate(CreateInfoComplementaireView));

            var emptyLabel = new Label { Style = Resource<Style>("listEmptyLabel") };
            emptyLabel.SetBinding(Label.TextProperty, Localized("Wording.Business", "noComplement"));
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfosComplementairesVM.IsAnyInfosComplementaires", converter: Resource<IValueConverter>("negateBooleanConverter")));

            var listLayout = new AbsoluteLayout();
            listLayout.Children.Add(itemsList);
            listLayout.Children.Add(emptyLabel);

            var listBackground = new PancakeView { Style = Resource<Style>("listBackgroundView"), Content = listLayout };
            complements.Children.Add(listBackground);
            mainStack.Children.Add(complements);

            Content = new ScrollView { Content = mainStack };
        }

        StackLayout CreatePersonSection(string commandPath, string flagPath, string textKey, string namePath, string functionPath)
        {
            var section = new StackLayout { Style = Resource<Style>("subStack") };
            section.Children.Add(CreateCheckButton(commandPath, flagPath, textKey, "title"));

            var details = new StackLayout { Style = Resource<Style>("subStack") };
            // Bound to the same flag as the check box, so the name and function fields show only
            // while that box is ticked.
            details.SetBinding(VisualElement.IsVisibleProperty, flagPath);
            details.Children.Add(CreateSubtitle("Wording.Skeleton", "name"));
            details.Children.Add(CreateEntry(namePath));
            details.Children.Add(CreateSubtitle("Wording.Business", "fonction"));
            details.Children.Add(CreateEntry(functionPath));
            section.Children.Add(details);

            return section;
        }

        ContentButton CreateCheckButton(string commandPath, string checkedPath, string textKey, string labelStyleKey, bool plainText = false)
        {
            var checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center, Color = Resource<Color>("AppColor") };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(checkedPath, BindingMode.OneWay));
            checkBox.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");

            var label = new Label { Style = Resource<Style>(labelStyleKey) };
            // Only the mail-consent check passes true, which drops the style's font attributes for
            // that label.
            if (plainText)
                label.FontAttributes = FontAttributes.None;
            // Local values override the style's margin and alignment.
            label.Margin = new Thickness(0);
            label.VerticalTextAlignment = TextAlignment.Center;
            label.SetBinding(Label.TextProperty, Localized("Wording.Business", textKey));

            var content = new StackLayout { Orientation = StackOrientation.Horizontal };
            content.Children.Add(checkBox);
            content.Children.Add(label);

            var button = new ContentButton { HorizontalOptions = LayoutOptions.Start, Content = content };
            button.SetBinding(ContentButton.CommandProperty, commandPath);
            return button;
        }

        Label CreateSubtitle(string dict, string textKey)
        {
            var label = new Label { Style = Resource<Style>("subtitle") };
            label.SetBinding(Label.TextProperty, Localized(dict, textKey));
            return label;
        }

        ExtendedEntry CreateEntry(string textPath)
        {
            var entry = new ExtendedEntry { Style = Resource<Style>("entry") };
            entry.SetBinding(Entry.TextProperty, textPath);
            return entry;
        }

        /// <summary>
        /// The DataTemplate calls this once for each item, passing the list control and this tab as
        /// parent values.
        /// </summary>
        object CreateInfoComplementaireView() => new InfoComplementaireTemplate { parentValues = new object[] { itemsList, this } }.LoadDataTemplate();

        T Resource<T>(string key)
        {
            // The tab's own dictionary is searched first, then the application's; the application
            // indexer throws KeyNotFoundException for a key found in neither.
            return (T)(Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key]);
        }

        /// <summary>
        /// Builds in code the localized text binding the markup extension would give in XAML.
        /// </summary>
        static BindingBase Localized(string dict, string text)
        {
            var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }
    }
}
