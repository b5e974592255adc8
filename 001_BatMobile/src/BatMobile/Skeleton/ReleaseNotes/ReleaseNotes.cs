/*
 * Holds a release's notes along with its version, the previous version and its main news. The
 * constructor starts Notes, the inherited Infos and MainNews as empty lists.
 */
using System.Collections.Generic;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class ReleaseNotes : ReleaseNote
    {
        /// <summary>
        /// Public field rather than property, so bindings that need properties won't see it.
        /// </summary>
        public List<ReleaseNote> Notes;
        public string Version { get; set; }
        public string PreviousVersion { get; set; }
        public List<SummaryNews> MainNews { get; set; }

        /// <summary>
        /// PreviousVersion and Version start null; only the three lists are set here.
        /// </summary>
        public ReleaseNotes()
        {
            Notes = new List<ReleaseNote>();
            Infos = new List<ReleaseNoteInfo>();
            MainNews = new List<SummaryNews>();
        }
    }
}
