/*
 * Code-behind for a content view whose layout comes from compiled XAML, which is loaded when the
 * constructor runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Item
{
    /// <summary>
    /// Modèle visuel des pastilles
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PastilleVisualTemplate : ContentView
    {
        /// <summary>
        /// Static and writable, so one value is shared by every instance and any code can change
        /// it.
        /// </summary>
        public static double PastilleSize = 28;

        public PastilleVisualTemplate()
        {
            InitializeComponent();
        }
    }

}
