using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
