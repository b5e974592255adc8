using SolbeRia.Annotations.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation { }
