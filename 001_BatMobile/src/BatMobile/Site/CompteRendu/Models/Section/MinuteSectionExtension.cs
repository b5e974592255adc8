/*
 * Maps each kind of minute section to its default display name and to the matching section of a
 * minute template. Both methods switch on the runtime type. Any subclass, such as
 * ArchivedLotsNotes or ArchivedGeneralNotes, takes the case of its listed base.
 */
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Utils;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    /// <summary>
    /// Classe décrivant les extensions permettant de modifier un MinuteSection
    /// </summary>
    public static class MinuteSectionExtension
    {
        /// <summary>
        /// Permet de récupérer le nom par défaut d'un MinuteSection 
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public static string GetName(this MinuteSection section)
        {
            // Cases are tried from top to bottom and the first matching type wins, so an
            // ArchivedAttachmentsNotes gets the appendices wording.
            switch (section)
            {
                case SiteMinuteInfos _:
                    return Wording.Minutes.meeting;
                case GeneralNotes _:
                    return Wording.Minutes.general;
                case RolesNotes _:
                    return Wording.Minutes.coordination;
                case LotsNotes _:
                    return Wording.Minutes.suiviLot;
                case AttachmentsNotes _:
                    return Wording.Minutes.appendices;
                default:
                    // Section kinds that are not listed keep their stored name. A null section
                    // also reaches this case, and section.Name then throws.
                    return section.Name;
            }
        }

        /// <summary>
        /// Permet de récupérer le MinuteSection associé à un MinuteSectionTemplate
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public static async Task<MinuteSection> GetSectionFromTemplateAsync(this MinuteSection section, SiteMinuteTemplate siteMinuteTemplate)
        {
            // Loads the template section of the same kind from the given template. Unlisted kinds,
            // and a null section, give null instead of throwing.
            switch (section)
            {
                case SiteMinuteInfos _:
                    return await siteMinuteTemplate.GetSiteMinuteInfosTemplateAsync().NoSync();
                case GeneralNotes _:
                    return await siteMinuteTemplate.GetGeneralNotesTemplateAsync().NoSync();
                case RolesNotes _:
                    return await siteMinuteTemplate.GetRolesNotesTemplateAsync().NoSync();
                case LotsNotes _:
                    return await siteMinuteTemplate.GetLotsNotesTemplateAsync().NoSync();
                case AttachmentsNotes _:
                    return await siteMinuteTemplate.GetAttachmentsNoteTemplatesAsync().NoSync();
                default:
                    return null;
            }
        }
    }
}
