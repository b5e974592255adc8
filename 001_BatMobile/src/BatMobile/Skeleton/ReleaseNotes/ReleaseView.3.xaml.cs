using MoreLinq;
using Analytics;
using BatMobile.ApiUsage;
using BatMobile.Events;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Carousel;
using MoreLinq.Extensions;

using BatMobile.SDK.Helper;
using Newtonsoft.Json;
using SolbeRia.Xamarin.SDK.Constants;
using SolbeRia.Xamarin.SDK.Enums;
using SolbeRia.Xamarin.SDK.Interfaces;
using SolbeRia.Xamarin.SDK.Models;
using SolbeRia.Xamarin.SDK.Pages;
using SolbeRia.Xamarin.SDK.Pages.Workflow;
using Skeleton.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.ReleaseNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseView : DisposableView
    {
        /// <summary>
        /// Static, so one flag is shared by every ReleaseView instance and keeps its value when a
        /// page is disposed and rebuilt.
        /// </summary>
        static bool _isLoading = false;

        public ReleaseView()
        {
            // Builds the compiled XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
