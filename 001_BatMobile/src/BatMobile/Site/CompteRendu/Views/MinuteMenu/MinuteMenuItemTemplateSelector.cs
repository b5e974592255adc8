/*
 * Chooses the data template for each minute menu item. A multi-section view model that is not a
 * fake one gets the multi-section template, and other section view models get the section
 * template.
 */
using BatMobile.Site.CompteRendu.Views.Sections;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.MinuteMenu
{
    public class MinuteMenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SectionTemplate { get; set; }

        public DataTemplate MultiSectionTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            //fake multi sections are treated as sections and not as multi sections
            if (item is MinuteMultiSectionViewModel && !(item is MinuteFakeMultiSectionViewModel))
            {
                return MultiSectionTemplate;
            }
            else if (item is MinuteSectionViewModel)
            {
                return SectionTemplate;
            }
            // Items of any other type get no template.
            return null;
        }
    }
}
