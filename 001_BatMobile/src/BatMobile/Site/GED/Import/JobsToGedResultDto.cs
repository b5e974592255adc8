using System.Collections.Generic;

namespace BatMobile.Site.GED.Import
{
    /// <summary>
    /// DTO de la réponse si on récupère le GED depuis des jobs
    /// </summary>
    [System.Serializable]
    public class JobsToGedResultDto
    {
        /// <summary>
        /// This is null until it is assigned, since nothing here initialises it.
        /// </summary>
        public List<JobToGedResult> Results { get; set; }
    }
}
