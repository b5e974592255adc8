#region

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class AnnotationPopup : PopupPageBase
  {
  }
}
