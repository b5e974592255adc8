/*
 * Builds a list cell template that shows a client's identity, dates and contact text in labels and
 * an editable observations box, each bound by property name to the item the cell displays.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : Xamarin.Forms.ContentView
    {
        private static DataTemplate CreateClientTemplate()
        {
            // The factory runs for each cell created, so every cell gets its own controls.
            return new DataTemplate(() =>
            {
                var identiteLabel = new Label();
                identiteLabel.SetBinding(Label.TextProperty, nameof(ClientViewModel.Identite));

                var datesLabel = new Label();
                datesLabel.SetBinding(Label.TextProperty, nameof(ClientViewModel.DatesString));

                var contactLabel = new Label();
                contactLabel.SetBinding(Label.TextProperty, nameof(ClientViewModel.ContactString));

                var observationsEditor = new Editor();
                // TwoWay writes text typed in the editor back to the bound item's Observations.
                observationsEditor.SetBinding(Editor.TextProperty, nameof(ClientViewModel.Observations), BindingMode.TwoWay);

                var layout = new StackLayout
                {
                    Children = { identiteLabel, datesLabel, contactLabel, observationsEditor }
                };
                // The "." path sets the layout's context to the cell's current item, against which
                // the child bindings resolve.
                layout.SetBinding(BindableObject.BindingContextProperty, ".");

                return new ViewCell { View = layout };
            });
        }
    }
}
