using SolbeRia.Annotations.ViewModels;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
