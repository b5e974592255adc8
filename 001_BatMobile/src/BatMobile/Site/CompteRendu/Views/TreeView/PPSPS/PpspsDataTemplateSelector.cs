/*
 * Chooses the template for each tree item, but ignores both the item and the container and returns
 * EntrepriseTemplate every time; that is null until it is set.
 */
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    public class PpspsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EntrepriseTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return EntrepriseTemplate;
        }
    }
}
