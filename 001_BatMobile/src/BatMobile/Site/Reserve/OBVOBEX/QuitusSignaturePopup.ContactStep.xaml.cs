/*
 * Builds the popup's contact step in code rather than XAML: a styled step marker sits beside a
 * column holding a contact picker and an observations field. The picker and the field bind by name
 * to AvailableContacts, SelectedContact and QuitusObservations on whatever BindingContext the
 * returned view inherits. Label texts come from localized wording bindings, and styles and colors
 * are looked up in the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.Popups;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Reserve.OBVOBEX {
    public partial class QuitusSignaturePopup : TemplatedPopupPage {

        /// <summary>The contact step of the client's quitus, a new one at each read.</summary>
        public View ContactStep => (View)LoadContactStepTemplate();

        /// <summary>
        /// Returns object, so ContactStep casts the result to View; the root built here is a
        /// ScrollView, so the cast holds.
        /// </summary>
        private object LoadContactStepTemplate() {
            var stepMarker = new BoxView {
                Style = (Style)FindStaticResource("wizzardStepMarker")
            };

            var contactLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#303030")
            };
            // The label shows the "contact" entry of the Wording.Skeleton dictionary, not a fixed
            // string.
            contactLabel.SetBinding(Label.TextProperty, CreateWording("Wording.Skeleton", "contact"));

            var contactComboBox = new FilterableComboBox();
            contactComboBox.SetValue(FilterableComboBoxBase.ItemBackgroundColorProperty, Color.LightGray);
            contactComboBox.SetValue(FilterableComboBoxBase.ExpansionHeightProperty, 100d);
            // The list starts expanded, with a 100-unit expansion height, so contacts show without
            // a tap.
            contactComboBox.SetValue(FilterableComboBoxBase.IsExpandedProperty, true);
            contactComboBox.SelectedTextColor = (Color)FindStaticResource("AppColor");
            contactComboBox.SetBinding(FilterableComboBoxBase.ItemsSourceProperty, new Binding("AvailableContacts"));
            // TwoWay writes the picked contact back to SelectedContact, and a SelectedContact set
            // from code shows as the selection.
            contactComboBox.SetBinding(FilterableComboBoxBase.SelectedItemProperty, new Binding("SelectedContact", BindingMode.TwoWay));
            // Each item's value is read through its Presentation path, so the items in
            // AvailableContacts need that member.
            contactComboBox.ItemValueBinding = ((IMarkupExtension<IndirectBinding>)new IndirectBindingExtension { Path = "Presentation" }).ProvideValue(null);

            var contactLayout = new StackLayout();
            contactLayout.Children.Add(contactLabel);
            contactLayout.Children.Add(contactComboBox);

            var observationsLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#303030")
            };
            observationsLabel.SetBinding(Label.TextProperty, CreateWording("Wording.Business", "potentialObservations"));

            var observationsEntry = new ExtendedEntry();
            // TwoWay pushes typed text to QuitusObservations as the user edits it.
            observationsEntry.SetBinding(Entry.TextProperty, new Binding("QuitusObservations", BindingMode.TwoWay));
            observationsEntry.SetValue(Entry.ClearButtonVisibilityProperty, ClearButtonVisibility.Never);
            observationsEntry.SetValue(ExtendedEntry.BorderColorProperty, Color.Gray);
            observationsEntry.FocusedColor = (Color)FindStaticResource("AppColor");

            var observationsLayout = new StackLayout();
            observationsLayout.Children.Add(observationsLabel);
            observationsLayout.Children.Add(observationsEntry);

            var contentLayout = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 14d,
                Padding = new Thickness(10d, 10d, 5d, 10d)
            };
            contentLayout.Children.Add(contactLayout);
            contentLayout.Children.Add(observationsLayout);

            // Horizontal row: the marker sits on the left and the content stack, set to fill and
            // expand, takes the rest of the width.
            var rowLayout = new StackLayout {
                Spacing = 5d,
                Orientation = StackOrientation.Horizontal
            };
            rowLayout.Children.Add(stepMarker);
            rowLayout.Children.Add(contentLayout);

            return new ScrollView {
                Content = rowLayout
            };
        }

        /// <summary>
        /// Wraps a dictionary and key into a LocExtension for the BatMobile assembly and returns
        /// the binding it provides.
        /// </summary>
        private static BindingBase CreateWording(string dict, string text) {
            var wording = new LocExtension {
                Dict = dict,
                Assembly = "BatMobile",
                Text = text
            };
            return ((IMarkupExtension<BindingBase>)wording).ProvideValue(null);
        }

        /// <summary>
        /// A key absent from the page's Resources falls through to the application-wide dictionary;
        /// that indexer throws if the key is missing there too.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
