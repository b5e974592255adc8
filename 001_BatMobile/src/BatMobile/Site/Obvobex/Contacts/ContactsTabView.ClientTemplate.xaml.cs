/*
 * Builds a vertical card of controls for each bound item, with the bindings resolving against that
 * item. The template is static, so every ContactsTabView shares it, but its factory makes new
 * controls for each item.
 */
using BatMobile.Site.Decoupage.Model.Infos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts {
  public partial class ContactsTabView : ContentView {

    internal static readonly DataTemplate ClientTemplate = new DataTemplate(() => {
      var card = new StackLayout();

      var cardTap = new TapGestureRecognizer();
      // Binding.SelfPath passes the whole item, not one of its properties, as the command
      // parameter. The two buttons below do the same.
      cardTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, Binding.SelfPath);
      card.GestureRecognizers.Add(cardTap);

      var identite = new Label();
      identite.SetBinding(Label.TextProperty, nameof(ClientViewModel.Identite));
      card.Children.Add(identite);

      var adresse = new Entry();
      // TwoWay so that text typed here is written back to the item's Adresse. Observations below
      // works the same way.
      adresse.SetBinding(Entry.TextProperty, nameof(ClientViewModel.Adresse), BindingMode.TwoWay);
      card.Children.Add(adresse);

      var contact = new Label();
      contact.SetBinding(Label.TextProperty, nameof(ClientViewModel.ContactString));
      card.Children.Add(contact);

      var observations = new Editor();
      observations.SetBinding(Editor.TextProperty, nameof(ClientViewModel.Observations), BindingMode.TwoWay);
      card.Children.Add(observations);

      var firstAction = new Button();
      firstAction.SetBinding(Button.CommandParameterProperty, Binding.SelfPath);
      card.Children.Add(firstAction);

      var secondAction = new Button();
      secondAction.SetBinding(Button.CommandParameterProperty, Binding.SelfPath);
      card.Children.Add(secondAction);

      return card;
    });
  }
}
