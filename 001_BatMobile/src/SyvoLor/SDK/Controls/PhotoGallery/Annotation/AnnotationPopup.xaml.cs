#region

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation
{
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class AnnotationPopup : PopupPageBase
  {
  }
}
