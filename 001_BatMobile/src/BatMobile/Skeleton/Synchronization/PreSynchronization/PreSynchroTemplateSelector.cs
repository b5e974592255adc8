/*
 * Chooses the list template for each item by its runtime type. Site-group view models get
 * SiteGroupTemplate, and any other item gets SiteTemplate.
 */
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    // Used to display a template by a type
    // Cf. https://docs.microsoft.com/fr-fr/xamarin/xamarin-forms/app-fundamentals/templates/data-templates/selector
    class PreSynchroTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SiteTemplate { get; set; }
        public DataTemplate SiteGroupTemplate { get; set; }

        /// <summary>
        /// Any template property that was never assigned comes back as null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case PreSynchroSiteGroupViewModel siteGroup:
                    return SiteGroupTemplate;
                default:
                    return SiteTemplate;
            }
        }
    }
}
