using BatMobile.Site.Reserve.Forms.Subcontractor;
using MoreLinq;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubcontractorDescriptionTabView : ContentView
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout; named elements from markup are null until
        /// this runs, so keep it first.
        /// </summary>
        public SubcontractorDescriptionTabView() => InitializeComponent();
    }
}
