/*
 * A Xamarin.Forms field template whose markup is compiled at build time and loaded on
 * construction.
 */
namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    using BatMobile.SDK.Controls;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EtapeFieldTemplate : FieldTemplateBase
    {
        public EtapeFieldTemplate()
        {
            // Builds the visual tree from the paired XAML and must run before any element is used.
            InitializeComponent();
        }
    }
}
