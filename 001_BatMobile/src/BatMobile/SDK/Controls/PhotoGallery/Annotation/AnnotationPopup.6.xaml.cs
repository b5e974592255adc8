using BatMobile.Model;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.Annotations.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnnotationPopup : PopupPageBase
	{
	}
}
