using MoreLinq;
using Analytics;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Carousel;
using MoreLinq.Extensions;

using Newtonsoft.Json;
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
