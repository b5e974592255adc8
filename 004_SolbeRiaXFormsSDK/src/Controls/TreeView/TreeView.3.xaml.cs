using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeView : ExtendedScrollView
    {
        /// <summary>
        /// Public parameterless constructor lets XAML markup create this view.
        /// </summary>
        public TreeView()
        {
            
        }
    }
}
