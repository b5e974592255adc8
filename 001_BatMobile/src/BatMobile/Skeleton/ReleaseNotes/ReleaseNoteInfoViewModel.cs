/*
 * Wraps one release-note info line for binding: it passes the model's fields through and exposes a
 * command that opens a URL in the browser.
 */
using BatMobile.SDK.Utils;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class ReleaseNoteInfoViewModel
    {
        public ReleaseNoteInfo Model { get; set; }
        public string Text => this.Model.Text;
        public string Url => this.Model.Url;
        public string Anchor => this.Model.Anchor;
        /// <summary>
        /// A null Url or Anchor does not equal "", so it still counts as present.
        /// </summary>
        public bool HasAnchor => Url != "" && Anchor != "";

        public MutexAsyncCommand OpenBrowserCommand { get; set; }

        public ReleaseNoteInfoViewModel(ReleaseNoteInfo model)
        {
            Model = model;
            // The command uses its string parameter as the URL, not Model.Url.
            OpenBrowserCommand = new MutexAsyncCommand<string>(Tools.OpenInBrowser);
        }
    }
}
