/*
 * Top-level release notes for one version. It inherits a page's title, infos and media for the
 * summary, and adds the version pair, a summary animation, the detail pages and the main news,
 * each list starting empty.
 */
using System;
using System.Collections.Generic;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseNotes : ReleaseNote
    {
        public string Version { get; set; }
        public string PreviousVersion { get; set; }
        public string SummaryAnimationFile { get; set; }        

        public List<ReleaseNote> Notes;
        public List<ReleaseNoteInfo> MainNews { get; set; }

        public ReleaseNotes()
        {
            Notes = new List<ReleaseNote>();
            Infos = new List<ReleaseNoteInfo>();
            MainNews = new List<ReleaseNoteInfo>();
        }
    }
}
