/*
 * Chooses the item template for the structure list: SiteTileViewModel items get SiteTemplate, and
 * everything else, group tiles included, gets SiteGroupTemplate.
 */
using BatMobile.Site;
using BatMobile.Skeleton.Model;
using Xamarin.Forms;

namespace BatMobile.Structure.View
{
    public class SitesStructureTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SiteTemplate { get; set; }

        public DataTemplate SiteGroupTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case SiteTileViewModel _: return SiteTemplate;
                // The fallback also catches null items.
                default: return SiteGroupTemplate;
            };
        }
    }
}
