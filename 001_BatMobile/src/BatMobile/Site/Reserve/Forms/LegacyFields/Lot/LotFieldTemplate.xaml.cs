/*
 * Code-behind for the lot field template; its constructor loads the compiled XAML layout.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotFieldTemplate : FieldTemplateBase
    {
        public LotFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
