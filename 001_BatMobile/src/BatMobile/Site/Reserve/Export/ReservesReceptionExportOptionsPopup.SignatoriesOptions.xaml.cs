/*
 * Builds in code a view tree that lists signatories and, beneath them, a panel with two filterable
 * combo boxes: one for the lot entreprise and one for its contact. Bindings that name no source
 * resolve against the BindingContext the returned content inherits. The two expansion bindings
 * instead write into this popup's FCBExpanded. Styles and colours come from FindResource, which
 * searches the page's resources before the application's.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Site.ViewModels;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Popups;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
    {
        private object CreateSignatoriesOptionsContent()
        {
            var signatoriesList = new StackLayout
            {
                Spacing = 10d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "signatoriesList"
            };
            // Each item of Signatories gets one row built by CreateSignatoryItemContent, and rows
            // follow the collection when it raises change notifications.
            signatoriesList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Signatories"));
            BindableLayout.SetItemTemplate(signatoriesList, new DataTemplate(CreateSignatoryItemContent));

            var lotEntrepriseTitle = new Label
            {
                Text = SignatoryLotEntrepriseItemWording,
                Style = (Style)FindResource("sectionSubtitle")
            };
            Grid.SetRow(lotEntrepriseTitle, 0);

            // Tells the combo box to show each lot's LabelToDisplay as its text; ProvideValue gets
            // null because there is no XAML service provider here.
            IMarkupExtension<IndirectBinding> lotLabelBinding = new IndirectBindingExtension { Path = "LabelToDisplay" };
            var lotEntreprisePicker = new FilterableComboBox
            {
                SelectedTextColor = (Color)FindResource("AppColor"),
                ItemValueBinding = lotLabelBinding.ProvideValue(null)
            };
            Grid.SetRow(lotEntreprisePicker, 1);
            lotEntreprisePicker.SetValue(FilterableComboBoxBase.ItemBackgroundColorProperty, Color.LightGray);
            // Two-way, so a pick updates SelectedLotEntreprise and a change made by the view model
            // moves the shown selection.
            lotEntreprisePicker.SetBinding(FilterableComboBoxBase.SelectedItemProperty, new Binding("SelectedLotEntreprise", BindingMode.TwoWay));
            lotEntreprisePicker.SetBinding(FilterableComboBoxBase.ItemsSourceProperty, new Binding("LotsEntreprises"));
            lotEntreprisePicker.SetValue(FilterableComboBoxBase.ExpansionHeightProperty, 100d);
            // OneWayToSource with this popup as source: opening or closing the list writes
            // FCBExpanded and never reads it. Both pickers write the same property, so it holds
            // whichever changed last.
            lotEntreprisePicker.SetBinding(FilterableComboBoxBase.IsExpandedProperty, new Binding("FCBExpanded", BindingMode.OneWayToSource, source: this));

            var lotEntrepriseGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { lotEntrepriseTitle, lotEntreprisePicker }
            };

            IMarkupExtension<BindingBase> contactWording = new LocExtension
            {
                Dict = "Wording.Business",
                Assembly = "BatMobile",
                Text = "companyContact"
            };
            var contactTitle = new Label
            {
                Style = (Style)FindResource("sectionSubtitle")
            };
            Grid.SetRow(contactTitle, 0);
            // The text comes from a localization binding for companyContact rather than a fixed
            // string.
            contactTitle.SetBinding(Label.TextProperty, contactWording.ProvideValue(null));

            var contactPicker = new FilterableComboBox
            {
                SelectedTextColor = (Color)FindResource("AppColor")
            };
            Grid.SetRow(contactPicker, 1);
            contactPicker.SetValue(FilterableComboBoxBase.ItemBackgroundColorProperty, Color.LightGray);
            // Because the picker is editable, typed text reaches EntrepriseSignatory.Contact
            // through this two-way binding, while EntrepriseSignatorySuggestions only fills the
            // drop-down list.
            contactPicker.SetBinding(FilterableComboBoxBase.TextProperty, new Binding("EntrepriseSignatory.Contact", BindingMode.TwoWay));
            contactPicker.SetBinding(FilterableComboBoxBase.ItemsSourceProperty, new Binding("EntrepriseSignatorySuggestions"));
            contactPicker.SetValue(FilterableComboBoxBase.IsEditableProperty, true);
            contactPicker.SetValue(FilterableComboBoxBase.ExpansionHeightProperty, 100d);
            contactPicker.SetBinding(FilterableComboBoxBase.IsExpandedProperty, new Binding("FCBExpanded", BindingMode.OneWayToSource, source: this));

            var contactGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { contactTitle, contactPicker }
            };

            // The panel background is BackgroundColor at 0.4 opacity.
            IMarkupExtension<Color> panelColor = new CustomColorMarkupExtension
            {
                Color = (Color)FindResource("BackgroundColor"),
                Opacity = 0.4
            };
            var lotEntreprisePanel = new PancakeView
            {
                BackgroundColor = panelColor.ProvideValue(null),
                CornerRadius = new CornerRadius(5),
                Padding = new Thickness(10d),
                Content = new StackLayout
                {
                    Children = { lotEntrepriseGrid, contactGrid }
                }
            };
            // The whole panel, both pickers included, is hidden while
            // IsLotEntrepriseSignatoryVisible is false.
            lotEntreprisePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLotEntrepriseSignatoryVisible"));

            var content = new StackLayout
            {
                Margin = new Thickness(10d, 10d, 10d, 20d),
                Spacing = 10d,
                Children = { signatoriesList, lotEntreprisePanel }
            };

            // Gives the content its own name scope holding the list, so a lookup of
            // signatoriesList by name from within this tree finds this instance.
            var nameScope = new NameScope();
            NameScope.SetNameScope(content, nameScope);
            ((INameScope)nameScope).RegisterName("signatoriesList", signatoriesList);

            return content;
        }

        /// <summary>
        /// One signatory row, as the XAML's signatory list declares it.
        /// </summary>
        private object CreateSignatoryItemContent() => BindableLayout.GetItemTemplate(signatoriesList).CreateContent();

        /// <summary>
        /// Looks up a resource key in the page first and the application second, and returns null
        /// when neither holds it.
        /// </summary>
        private object FindResource(string key)
        {
            object value = null;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // Reached when the page has no resources or lacks the key; with no application or no
            // match, value stays null.
            Application.Current?.Resources?.TryGetValue(key, out value);
            return value;
        }
    }
}
