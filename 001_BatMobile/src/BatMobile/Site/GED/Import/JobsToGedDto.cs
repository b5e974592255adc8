using BatMobile.Site.GED.Docs;
using System.Collections.Generic;

namespace BatMobile.Site.GED.Import
{
    /// <summary>
    /// DTO de la requete pour récupérer le GED depuis des id de jobs
    /// </summary>
    [System.Serializable]
    public class JobsToGedDto
    {
        public List<string> Jobs { get; set; }
        public JobsToGedDto(IEnumerable<string> jobs)
        {
            // The ids are copied, so later changes to the caller's sequence don't reach the
            // request. A null sequence throws.
            Jobs = new List<string>(jobs);
        }
    }
}
