/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Style : ResourceDictionary
    {
        public Style()
        {
            // Loads the XAML-declared resources into this dictionary; without it, it stays empty.
            InitializeComponent();
        }
    }
}
