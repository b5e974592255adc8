using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.ViewModels;
using SolbeRia.Annotations.ViewModels.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
