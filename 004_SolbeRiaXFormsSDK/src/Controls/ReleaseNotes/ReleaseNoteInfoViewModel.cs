/*
 * Wraps one ReleaseNoteInfo for binding, reading its fields through on each access, and offers a
 * command that passes a string to Tools.OpenInBrowser.
 */
using SolbeRia.XForms.SDK.Utils;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseNoteInfoViewModel
    {
        public ReleaseNoteInfo Model { get; set; }

        /// <summary>
        /// These getters read Model directly, so a null model makes them throw.
        /// </summary>
        public string Text => Model.Text;
        public string Url => Model.Url;
        public string Anchor => Model.Anchor;
        public string AwesomeIcon => Model.AwesomeIcon;
        /// <summary>
        /// True only when both Url and Anchor are non-empty; an Anchor without a Url gives false.
        /// </summary>
        public bool HasAnchor => string.IsNullOrEmpty(Url) == false && string.IsNullOrEmpty(Anchor) == false;

        public MutexAsyncCommand OpenBrowserCommand { get; set; }

        public ReleaseNoteInfoViewModel(ReleaseNoteInfo model)
        {
            Model = model;
            OpenBrowserCommand = new MutexAsyncCommand<string>(Tools.OpenInBrowser);
        }
    }
}
