using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.Annotations.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
	public partial class AnnotationPopup : PopupPageBase
	{
	}
}
