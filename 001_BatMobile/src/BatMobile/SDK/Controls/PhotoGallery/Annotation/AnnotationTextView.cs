using Xamarin.Forms;
using SkiaSharp;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
