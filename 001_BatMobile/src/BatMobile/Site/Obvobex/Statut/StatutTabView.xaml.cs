/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Statut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatutTabView : ContentView
    {
		public StatutTabView()
		{
			// Builds the controls declared in the XAML into this view.
			InitializeComponent();
		}
	}
}
