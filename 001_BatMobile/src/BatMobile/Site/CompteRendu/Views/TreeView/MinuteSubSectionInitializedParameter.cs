/*
 * Navigation parameter that pairs a section id with a newly created sub-section. Both values are
 * set by the constructor and stay writable through public properties.
 */
using BatMobile.Skeleton.Navigation;
using BatMobile.Site.CompteRendu.Section;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class MinuteSubSectionInitializedParameter : INavigationParameter
    {
        public string SectionId { get; set; }

        public MinuteSubSectionWithElements NewSubSection { get; set; }

        public MinuteSubSectionInitializedParameter(string sectionId, MinuteSubSectionWithElements newSubSection)
        {
            SectionId = sectionId;
            NewSubSection = newSubSection;
        }
    }
}
