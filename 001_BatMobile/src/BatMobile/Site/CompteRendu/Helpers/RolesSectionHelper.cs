/*
 * Matches a roles notes section's sub-sections against the valid intervenants assigned to its
 * site. Each role and company pair stands for one sub-section, identified by TacheId and
 * EntrepriseId tags. GetMissingSubSectionsAsync returns new placeholder sub-sections for pairs
 * that have no match. GetObsoleteSubSectionsAsync returns the existing sub-sections that match no
 * pair. Each loads the intervenant list again through GetDistinctRolesAsync.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Section;
using Humanizer;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Models.Section;

namespace BatMobile.Site.CompteRendu.Helpers
{
    static public class RolesSectionHelper
    {
        public const string TacheId = "TacheId";
        public const string EntrepriseId = "EntrepriseId";

        #region PrivateMethods

        /// <summary>
        /// Example: RoleId "R1" and EntrepriseId "E2" give "MinuteSubSection_R1_E2".
        /// </summary>
        private static string BuildIdForSubSection(IntervenantModel intervenant)
        {
            return "MinuteSubSection_" + intervenant.RoleId + "_" + intervenant.EntrepriseId;
        }

        private static bool SubSectionMatchesIntervenant(MinuteSubSection subSection, IntervenantModel intervenant)
        {
            // Sub-sections with no tags, or missing either key, never match any intervenant.
            return subSection.Tags != null
                && subSection.Tags.ContainsKey(TacheId)
                && subSection.Tags[TacheId] == intervenant.RoleId
                && subSection.Tags.ContainsKey(EntrepriseId)
                && subSection.Tags[EntrepriseId] == intervenant.EntrepriseId;
        }

        private static async Task<IEnumerable<IntervenantModel>> GetDistinctRolesAsync(string siteId)
        {
            var intervenants = new List<IntervenantModel>();
            var allIntervenants = (await AssignationsAccessor.GetIntervenantsByChantierAsync(siteId))
                .Where(inter => inter.IsValid());
            foreach (var inter in allIntervenants)
            {
                // Keeps the first valid intervenant for each role and company pair, so each pair
                // yields at most one sub-section.
                if (!intervenants.Any(existing => existing.RoleId == inter.RoleId && existing.EntrepriseId == inter.EntrepriseId))
                {
                    intervenants.Add(inter);
                }
            }

            return intervenants;
        }

        #endregion

        #region PublicMethods

        public static async Task<IEnumerable<MinuteSubSection>> GetMissingSubSectionsAsync(RolesNotes coordinationSection)
        {
            var missings = new List<MinuteSubSection>();

            var intervenants = await GetDistinctRolesAsync(coordinationSection.IdRoot);
            foreach (var intervenant in intervenants)
            {
                if (!coordinationSection.SubSections.Any(sub => SubSectionMatchesIntervenant(sub, intervenant)))
                {
                    // The placeholder's tags use the same keys that SubSectionMatchesIntervenant
                    // compares.
                    missings.Add(
                        MinuteFakeSubSectionWithElements.CreateNewFake(
                            BuildIdForSubSection(intervenant),
                            new Dictionary<string, string> {
                                { TacheId, intervenant.RoleId },
                                { EntrepriseId, intervenant.EntrepriseId }
                }));
                }
            }

            return missings;
        }

        public static async Task<IEnumerable<MinuteSubSection>> GetObsoleteSubSectionsAsync(RolesNotes coordinationSection)
        {
            var obsolete = new List<MinuteSubSection>();

            var intervenants = await GetDistinctRolesAsync(coordinationSection.IdRoot);
            foreach (var subSection in coordinationSection.SubSections)
            {
                // With no valid intervenants on the site, every sub-section is returned as
                // obsolete.
                if (!intervenants.Any(intervenant => SubSectionMatchesIntervenant(subSection, intervenant)))
                {
                    obsolete.Add(subSection);
                }
            }

            return obsolete;
        }

        #endregion
    }
}
