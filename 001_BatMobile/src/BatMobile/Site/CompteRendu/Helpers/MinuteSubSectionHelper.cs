/*
 * Turns a placeholder sub-section into a real one by cloning it as a MinuteSubSectionWithElements.
 * When the minute has a template and the section has a matching section in it, the clone is filled
 * through MinuteCreationWithTemplateHelper. Otherwise the clone is returned without template data.
 */
using BatMobile.Database;
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.SDK.Loc;
using BatMobile.Utils;
using System;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Models.Section;

namespace BatMobile.Site.CompteRendu.Helpers
{
    public static class MinuteSubSectionHelper
    {
        public static async Task<MinuteSubSectionWithElements> InitializeNewSubSectionAsync(SiteMinute siteMinute, MinuteMultiSection section, MinuteFakeSubSectionWithElements fakeSubSection)
        {
            var newSubSection = fakeSubSection.Clone() as MinuteSubSectionWithElements;

            // Each lookup depends on the one before: no minute template means no template section
            // is looked up.
            var siteMinuteTemplate = await siteMinute.GetSiteMinuteTemplateAsync().NoSync();
            if (siteMinuteTemplate != null)
            {
                var rolesNotesTemplate = await section.GetSectionFromTemplateAsync(siteMinuteTemplate).NoSync();
                if (rolesNotesTemplate != null)
                {
                    await MinuteCreationWithTemplateHelper.InitializeSubSectionFromSectionWithUniqueSubSectionTemplateAsync(section, rolesNotesTemplate as MinuteSectionWithUniqueSubSection, newSubSection).NoSync();
                }
            }

            return newSubSection;
        }
    }
}
