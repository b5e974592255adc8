/*
 * Code-behind for a Xamarin.Forms view whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules.Tiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletableModuleTileView : ContentView
    {
        public CompletableModuleTileView()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
