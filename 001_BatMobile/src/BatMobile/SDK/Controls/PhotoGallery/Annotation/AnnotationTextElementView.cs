using Xamarin.Forms;
using SolbeRia.Annotations.Tools;
using SkiaSharp;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
