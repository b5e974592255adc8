/*
 * Holds plain data for one release note: a title, info lines with text, link and anchor, and
 * image, video and animation paths.
 */
using System.Collections.Generic;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class ReleaseNote
    {
        public string Titre { get; set; }
        public List<ReleaseNoteInfo> Infos { get; set; }
        public string ImagePath { get; set; }
        public string VideoPath { get; set; }
        public string AnimationFile { get; set; }

        /// <summary>
        /// Infos starts empty, so callers can add to it without a null check.
        /// </summary>
        public ReleaseNote()
        {
            Infos = new List<ReleaseNoteInfo>();
        }
    }

    public class ReleaseNoteInfo
    {
        public string Text { get; set; }
        public string Url { get; set; }
        public string Anchor { get; set; }
    }
}
