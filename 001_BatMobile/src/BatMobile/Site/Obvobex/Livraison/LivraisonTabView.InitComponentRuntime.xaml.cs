/*
 * Builds the view's content in code by creating a stack items control and making it the view's
 * single child.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace BatMobile.Site.Obvobex.Livraison
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LivraisonTabView : ContentView
    {

        private void __InitComponentRuntime()
        {
            livraisonTab = this;
            itemsList = new StackItemsControl();
            // Assigning Content replaces any child the view held before.
            Content = itemsList;
        }
    }
}
