using SolbeRia.Annotations.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
