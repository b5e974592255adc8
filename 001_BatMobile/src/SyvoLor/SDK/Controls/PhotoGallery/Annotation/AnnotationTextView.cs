using Xamarin.Forms;
using SolbeRia.Annotations.ViewModels;
using SolbeRia.Annotations.ViewModels.Models;
using SkiaSharp;
using Xamarin.Essentials;
using SolbeRia.Annotations.HtmlServices;

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation { }
