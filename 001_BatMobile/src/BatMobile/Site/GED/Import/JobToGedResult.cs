using BatMobile.Site.GED.Docs;

namespace BatMobile.Site.GED.Import
{
    /// <summary>
    /// Résultat de la combinaison d'un Job et de sa position dans le GED
    /// </summary>
    [System.Serializable]
    public class JobToGedResult
    {
        /// <summary>
        /// Pairs a job id with its document and the export state reported for it.
        /// </summary>
        public string JobId { get; set; }
        public MyBaseDoc Doc { get; set; }
        public GEDExportResult State { get; set; }
    }
}
