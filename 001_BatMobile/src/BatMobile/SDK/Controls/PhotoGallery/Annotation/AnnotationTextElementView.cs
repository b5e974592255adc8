using Xamarin.Forms;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.ViewModels.Models;
using SolbeRia.Annotations.Tools.Table;
using SkiaSharp;
using Xamarin.Essentials;
using SolbeRia.Annotations.HtmlServices;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
