using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
