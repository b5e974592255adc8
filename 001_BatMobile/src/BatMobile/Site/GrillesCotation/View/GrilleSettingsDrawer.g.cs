namespace BatMobile.Site.GrillesCotation.View {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GrilleSettingsDrawer : global::BatMobile.SDK.Controls.Drawer {
        
        public GrilleSettingsDrawer(BienViewModel vm) {
            this.BindingContext = vm;
            this.InitializeComponent();
        }
    }
}
