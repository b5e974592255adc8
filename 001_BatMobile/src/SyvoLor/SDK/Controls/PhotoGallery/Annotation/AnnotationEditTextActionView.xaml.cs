using SolbeRia.Annotations.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation { }
