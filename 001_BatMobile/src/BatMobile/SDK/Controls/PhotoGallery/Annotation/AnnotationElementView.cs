using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Tools.Table;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SolbeRia.Annotations.ViewModels.Models;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
