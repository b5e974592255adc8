/*
 * Holds one release-note page: a title, its info lines, and optional image, video or animation
 * paths.
 */
using System.Collections.Generic;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseNote
    {
        public string Titre { get; set; }

        public List<ReleaseNoteInfo> Infos { get; set; }

        public string ImagePath { get; set; }
        public string VideoPath { get; set; }
        public string AnimationFile { get; set; }

        public ReleaseNote()
        {
            // Starts with an empty list, so infos can be added without a null check.
            Infos = new List<ReleaseNoteInfo>();
        }
    }
}
