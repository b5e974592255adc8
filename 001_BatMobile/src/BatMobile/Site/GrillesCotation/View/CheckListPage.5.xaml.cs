using System.Runtime.CompilerServices;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.SDK.Utils;
using Stubble.Core.Builders;
using Stubble.Core.Settings;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BatMobile.Site.GrillesCotation.View
{
    public partial class CheckListPage : ContentView
    {
    }
}
