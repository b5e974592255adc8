using Xamarin.Forms.Xaml;
namespace BatMobile.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupsStyle : Xamarin.Forms.ResourceDictionary { public PopupsStyle () { this.InitializeComponent (); }
}
}
