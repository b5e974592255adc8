/*
 * Reconciles the subsections of a lots notes section with the distinct lot and entreprise pairs
 * taken from the site's valid prestataires. A subsection belongs to a pair when its TacheId and
 * EntrepriseId tags equal the prestataire's LotId and EntrepriseId. GetMissingSubSectionsAsync
 * creates fake subsections, tagged that way, for pairs that have none, and
 * GetObsoleteSubSectionsAsync returns the existing subsections that match no pair.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Assignation;

namespace BatMobile.Site.CompteRendu.Helpers
{
    public static class LotsSectionHelper
	{
        private static string BuildIdForSubSection(PrestataireModel prestataire)
        {
            // Example: LotId L1 and EntrepriseId E2 give MinuteSubSection_L1_E2.
            return $"MinuteSubSection_{prestataire.LotId}_{prestataire.EntrepriseId}";
        }

        private static bool SubSectionMatchesPrestataire(MinuteSubSection subSection, PrestataireModel prestataire)
        {
            // Untagged subsections never match, so GetObsoleteSubSectionsAsync always reports
            // them.
            if (subSection.Tags == null)
                return false;
            // The TacheId tag holds the prestataire's LotId, and both keys must be present.
            return subSection.Tags.ContainsKey("TacheId")
                && subSection.Tags["TacheId"] == prestataire.LotId
                && subSection.Tags.ContainsKey("EntrepriseId")
                && subSection.Tags["EntrepriseId"] == prestataire.EntrepriseId;
        }

        /// <summary>
        /// Retourne une liste distincte de lots [lot, entreprise] du chantier
        /// </summary>
        /// <param name="siteId">Id du chantier</param>
        private static async Task<IEnumerable<PrestataireModel>> GetDistinctLotsAsync(string siteId)
        {
            var prestataires = new List<PrestataireModel>();

            var allPrestataires = (await AssignationsAccessor.GetPrestatairesByChantierAsync(siteId)).Where(inter => inter.IsValid());
            foreach (var presta in allPrestataires)
            {
                // Keeps the first valid prestataire for each lot and entreprise pair, in accessor
                // order, by scanning the list built so far each time.
                if (!prestataires.Any(existing => existing.LotId == presta.LotId && existing.EntrepriseId == presta.EntrepriseId))
                {
                    prestataires.Add(presta);
                }
            }
            return prestataires;
        }

        public static async Task<IEnumerable<MinuteSubSection>> GetMissingSubSectionsAsync(LotsNotes lotsSection)
        {
            List<MinuteSubSection> missings = new List<MinuteSubSection>();
            var prestataires = await GetDistinctLotsAsync(lotsSection.IdRoot);
            foreach (var prestataire in prestataires)
            {
                if (!lotsSection.SubSections.Any(sub => SubSectionMatchesPrestataire(sub, prestataire)))
                {
                    // The tags use the same keys that SubSectionMatchesPrestataire reads, so the
                    // fake subsection matches its own pair.
                    missings.Add(MinuteFakeSubSectionWithElements.CreateNewFake(BuildIdForSubSection(prestataire), new Dictionary<string, string>
                    {
                        { "TacheId", prestataire.LotId },
                        { "EntrepriseId", prestataire.EntrepriseId }
                    }));
                }
            }
            return missings;
        }

        public static async Task<IEnumerable<MinuteSubSection>> GetObsoleteSubSectionsAsync(LotsNotes lotsSection)
        {
            List<MinuteSubSection> obsolete = new List<MinuteSubSection>();
            var intervenants = await GetDistinctLotsAsync(lotsSection.IdRoot);
            foreach (var subSection in lotsSection.SubSections)
            {
                // A subsection is obsolete when no distinct pair matches its tags, which makes
                // every subsection obsolete when the site has no valid prestataires.
                if (!intervenants.Any(intervenant => SubSectionMatchesPrestataire(subSection, intervenant)))
                {
                    obsolete.Add(subSection);
                }
            }
            return obsolete;
        }


    }
}
