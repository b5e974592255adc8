using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    /// <summary>
    /// Classe décrivant les extensions permettant de modifier un MinuteSubSection
    /// </summary>
    public static class MinuteSubSectionExtension
    {
        /// <summary>
        /// Permet de savoir si la sous section est une sous-section par défaut
        /// </summary>
        /// <param name="subSection"></param>
        /// <returns></returns>
        public static bool IsDefaultSubSection(this MinuteSubSection subSection)
        {
            // Fixed ids of built-in sub-sections. "AttachmentsSubSection" is named by
            // GetDefaultNameAsync but is not counted here.
            return subSection.Id == "InfosSubSection" ||
                subSection.Id == "LotsPresenceSubSection" ||
                subSection.Id == "PhotosSubSection" ||
                subSection.Id == "PpspsSubSection" ||
                subSection.Id == "ProgressSubSection" ||
                subSection.Id == "RolesPresenceSubSection" ||
                subSection.Id == "ShsSubSection" ||
                subSection.Id == "TceSubSection" ||
                subSection.Id == "WeatherSubSection";
        }

        /// <summary>
        /// Retourne le nom d'une sous section
        /// </summary>
        /// <param name="subSection"></param>
        /// <returns></returns>
        public static async Task<string> GetNameAsync(this MinuteSubSection subSection)
        {
            // A stored Name, even an empty one, wins over the computed default; only null falls
            // back.
            return subSection.Name ?? await subSection.GetDefaultNameAsync();
        }

        /// <summary>
        /// Retourne le nom d'une sous section par défaut
        /// </summary>
        /// <param name="subSection"></param>
        /// <returns></returns>
        public static async Task<string> GetDefaultNameAsync(this MinuteSubSection subSection)
        {
            switch (subSection.Id)
            {
                case "InfosSubSection":
                    return Wording.Minutes.information;
                case "RolesPresenceSubSection":
                    return Wording.Minutes.coordinationAttendance;
                case "LotsPresenceSubSection":
                    return Wording.Minutes.lotAttendance;
                case "PhotosSubSection":
                    return Wording.Minutes.photosSubsection;
                case "TceSubSection":
                    return Wording.Minutes.tceSubsection;
                case "ShsSubSection":
                    return Wording.Minutes.shsSubsection;
                case "PpspsSubSection":
                    return Wording.Minutes.ppspsSubsection;
                case "WeatherSubSection":
                    return Wording.Minutes.weatherSubsection;
                case "ProgressSubSection":
                    return Wording.Minutes.progressSubsection;
                case "AttachmentsSubSection":
                    return Wording.Minutes.appendices;
                default:
                    // Non built-in sub-sections are named from the task and company ids stored in
                    // their Tags.
                    ITacheChantier subsectionTache = await subSection.GetSubSectionTache();
                    EntrepriseModel subsectionEntreprise = await subSection.GetSubSectionEntreprise();

                    // If only one of the two is found, the other side is left empty, e.g. "Masonry
                    // - ".
                    if (subsectionTache != null || subsectionEntreprise != null)
                    {
                        return $"{subsectionTache?.Label ?? string.Empty} - {subsectionEntreprise?.Nom ?? string.Empty}";
                    }
                    // Neither a task nor a company was found, so there is no default name.
                    return null;
            }
        }

        /// <summary>
        /// Permet de savoir si la section obéi à un WeekOrder
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public static bool IsSectionToOrder(this MinuteSection section)
        {
            // Only trade and role sections are ordered by WeekOrder.
            return section is LotsNotes || section is RolesNotes;
        }

        /// <summary>
        /// Retourne la tache de la MinuteSubSection, si elle en a une
        /// </summary>
        public static async Task<ITacheChantier> GetSubSectionTache(this MinuteSubSection subSection)
        {
            // Without a "TacheId" tag, no lookup is made and null is returned.
            return subSection.Tags.TryGetValue("TacheId", out string tacheId) ? await TacheEntrepriseExtension.GetTacheAsync(tacheId) : null;
        }

        /// <summary>
        /// Retourne l'entreprise de la MinuteSubSection, si elle en a une
        /// </summary>
        public static async Task<EntrepriseModel> GetSubSectionEntreprise(this MinuteSubSection subSection)
        {
            // Without an "EntrepriseId" tag, no lookup is made and null is returned.
            return subSection.Tags.TryGetValue("EntrepriseId", out string entrepriseId) ? await LazySerialization.GetAsync<EntrepriseModel>(entrepriseId) : null;
        }
    }
}
