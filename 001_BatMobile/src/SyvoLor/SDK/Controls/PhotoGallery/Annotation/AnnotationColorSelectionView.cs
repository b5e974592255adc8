using Xamarin.Forms;

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation { }
