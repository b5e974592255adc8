using Xamarin.Forms;
using SolbeRia.Annotations.ViewModels;
using SolbeRia.Annotations.ViewModels.Models;
using SkiaSharp;
using Xamarin.Essentials;
using SolbeRia.Annotations.HtmlServices;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
