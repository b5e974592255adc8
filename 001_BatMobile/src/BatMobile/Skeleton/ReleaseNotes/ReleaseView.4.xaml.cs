using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.ReleaseNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseView
    {
        /// <summary>
        /// Base type and layout come from ReleaseView.xaml, a DisposableView.
        /// </summary>
        public ReleaseView()
        {
            // Must run first; builds the XAML tree and bindings before use.
            InitializeComponent();
        }
    }
}
