/*
 * Describes one info line of a release note: its text, an optional link and anchor, and an icon
 * glyph.
 */
namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseNoteInfo
    {
        public string Text { get; set; }
        public string Url { get; set; }
        public string Anchor { get; set; }
        public string AwesomeIcon { get; set; } = "\uF1B2";
    }
}
