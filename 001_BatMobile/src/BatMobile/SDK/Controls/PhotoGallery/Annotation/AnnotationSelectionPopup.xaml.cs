using SolbeRia.Annotations.Tools;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SolbeRia.Annotations.ViewModels;
using SolbeRia.Annotations.ViewModels.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SolbeRia.Annotations.Shared;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
