#pragma warning disable RCS1036 // Remove unnecessary blank line.
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using SolbeRia.Forms.Website;
using SolbeRia.PCL.Helpers.Xamarin;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Converters;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.Forms.RestService.GlobalVariables;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuitusSignaturePopup : TemplatedPopupPage
    {

    }
}
#pragma warning restore RCS1036 // Remove unnecessary blank line.
