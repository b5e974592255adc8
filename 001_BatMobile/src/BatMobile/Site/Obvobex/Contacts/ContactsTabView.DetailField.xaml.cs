/*
 * Builds a labelled detail row for the contacts tab: a localized title label stacked over a value
 * label bound to a property path, each styled through a dynamic resource key. Localize turns a
 * LocExtension into a binding for the title.
 */
using BatMobile.SDK.Loc;
using BatMobile.Site.Clients;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts {
    public partial class ContactsTabView : ContentView {

        /// <summary>
        /// The value label binds to path on the inherited BindingContext; maxLines of -1 leaves
        /// MaxLines at its default.
        /// </summary>
        private static View CreateDetailField(string dict, string text, string path, int maxLines = -1) {
            var field = new StackLayout { Spacing = 0 };

            var title = new Label();
            title.SetBinding(Label.TextProperty, Localize(dict, text));
            // A dynamic resource keeps the style in step if that resource entry is replaced later.
            title.SetDynamicResource(VisualElement.StyleProperty, "listTitle");
            field.Children.Add(title);

            var value = new Label();
            value.SetBinding(Label.TextProperty, path);
            value.SetDynamicResource(VisualElement.StyleProperty, "listValue");
            if (maxLines != -1)
                value.MaxLines = maxLines;
            field.Children.Add(value);

            return field;
        }

        private static BindingBase Localize(string dict, string text) {
            var extension = new LocExtension {
                Dict = dict,
                Assembly = "BatMobile",
                Text = text
            };
            // The extension is called directly in code rather than from XAML, so null is passed as
            // its service provider.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }
	}
}
