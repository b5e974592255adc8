using SolbeRia.Annotations.Tools;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
