/*
 * A Xamarin.Forms content view whose layout comes from its compiled XAML.
 */
namespace BatMobile.SDK.Controls.Tile {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TileView : ContentView {
        
        public TileView() {
            // Builds the children defined in XAML; named elements stay null until this returns.
            this.InitializeComponent();
        }
    }
}
