using System.Runtime.CompilerServices;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.ViewModel;
using BatMobile.SDK.Utils;
using BatMobile.Service;
using Stubble.Core.Builders;
using Stubble.Core.Settings;
using SolbeRia.Core.Logging;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Observable.Linq;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Utils.Threading;
using SolbeRia.XForms.SDK.Utils.ValueConverter;
using SolbeRia.XForms.SDK.View;
using SolbeRia.XForms.SDK.View.Templating;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BatMobile.Site.GrillesCotation.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListPage : ContentView
    {
    }
}
