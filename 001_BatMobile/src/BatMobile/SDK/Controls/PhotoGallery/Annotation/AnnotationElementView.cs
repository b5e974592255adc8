using SolbeRia.Annotations.Tools;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
