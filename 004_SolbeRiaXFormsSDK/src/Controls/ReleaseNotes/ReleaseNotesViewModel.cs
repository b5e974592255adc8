/*
 * Drives the release-notes popup. It turns a ReleaseNotes model into a page list that starts with
 * a summary page followed by one page per note, and tracks the current position and which pages
 * were visited. Close asks the user to confirm, clears the video sources, and reports to
 * ReleaseNotesService whether every page with content was seen. It then closes all popups.
 * OpenPreviousRNI runs Close first and opens the previous version's notes only if the user
 * confirmed.
 */
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Wordings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseSummaryViewModel;
using ReleaseNotes_Wordings = SolbeRia.XForms.SDK.Wordings.ReleaseNotes;
using General_Wordings = SolbeRia.XForms.SDK.Wordings.General;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseNotesViewModel : ObservableObject
    {
        public ReleaseNotes ReleaseNotes { get; private set; }

        public string Titre => this.ReleaseNotes.Titre;
        public string Version => this.ReleaseNotes.Version;
        /// <summary>
        /// Shows the mainTitle wording followed by PreviousVersion; with no previous version the
        /// label ends in a trailing space.
        /// </summary>
        public string PreviousVersionLabel => ReleaseNotes_Wordings.mainTitle + " " + this.ReleaseNotes.PreviousVersion;

        public List<ReleaseNoteInfo> Infos => this.ReleaseNotes.Infos;
        public ObservableCollectionExtended<ReleaseNoteInfoViewModel> InfosVM { get; set; }

        public string ImagePath => this.ReleaseNotes.ImagePath;
        public string VideoPath => this.ReleaseNotes.VideoPath;
        public string AnimationFile => this.ReleaseNotes.AnimationFile;        

        public List<ReleaseNote> Notes => this.ReleaseNotes.Notes;

        public string CurrentAnimation
        {
            get
            {
                // A position at or beyond Pages.Count, for example 3 with three pages, falls back
                // to the default summary animation.
                if(Pages.Count <= _position)
                {
                    return ReleaseSummaryViewModel.DEFAULT_ANIMATION;
                }
                return Pages[_position].AnimationFile;
            }
        }

        public string Subtitle
        {
            get
            {
                // Page 0 is the summary page and shows no subtitle; note pages show their note's
                // title.
                if (Pages.Count <= _position || _position == 0)
                {
                    return String.Empty;
                }
                return Pages[_position].Titre;
            }
        }   

        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                this.OnPropertyChanged(nameof(Position));
                // CurrentAnimation and Subtitle both read _position, so they are re-notified along
                // with Position.
                this.OnPropertyChanged(nameof(CurrentAnimation));
                this.OnPropertyChanged(nameof(Subtitle));
                // Each visited index is recorded once; Close checks these indexes against the
                // pages that must be read.
                if (!_seenPages.Contains(_position))
                {
                    _seenPages.Add(_position);
                }
            }
        }
        private int _position;

        public ObservableCollectionExtended<ReleaseViewModel> Pages { get; set; }

        public MutexAsyncCommand ClosePopupCommand { get; set; }
        public MutexAsyncCommand OpenPreviousRNICommand { get; set; }

        private readonly List<int> _seenPages = new List<int> { 0 }; // we alreay reach the first time we get there so we can mark the first page as seen

        public ReleaseNotesViewModel(ReleaseNotes notes)
        {
            this.ReleaseNotes = notes;
            ClosePopupCommand = new MutexAsyncCommand(Close);
            // Enabled only when a previous version is named, because OpenPreviousRNI parses it
            // into a Version.
            OpenPreviousRNICommand = new MutexAsyncCommand(OpenPreviousRNI, () => string.IsNullOrEmpty(this.ReleaseNotes.PreviousVersion) == false);
            // Each note becomes a page, and only the note at the last index is flagged as the last
            // page, e.g. with 3 notes only index 2. Every page shares this view model's commands,
            // so closing always goes through Close.
            var newPages = Notes.Select(n => new ReleaseViewModel(n, Notes.IndexOf(n) == Notes.Count - 1)
            {
                ClosePopupCommand = ClosePopupCommand,
                OpenPreviousRNICommand = OpenPreviousRNICommand,
                PreviousVersionLabel = PreviousVersionLabel
            }).ToList();
            // The summary is inserted at index 0, shifting note pages to 1..n; it counts as the
            // last page only when there are no notes.
            newPages.Insert(0, new ReleaseSummaryViewModel(this.ReleaseNotes, Notes.Count < 1)
            {
                ClosePopupCommand = ClosePopupCommand
            });
            Pages = new ObservableCollectionExtended<ReleaseViewModel>(newPages);
            InfosVM = new ObservableCollectionExtended<ReleaseNoteInfoViewModel>(Infos.Select(info => new ReleaseNoteInfoViewModel(info)));
        }

        public async Task<bool> Close()
        {
            // Only a result equal to true confirms; any other result keeps the popup open and
            // returns false.
            var canClose = await ServicesManager.MessageService.MessageAsync("", String.Format(ReleaseNotes_Wordings.exit, Version), General_Wordings.yes, General_Wordings.no) == true;
            if (canClose)
            {
                // free memory for video players
                foreach (var p in Pages) { p.VideoResource = null; }
                // Keeps pages that are not last, or that are last and have at least one info, then
                // numbers them by rank among the kept pages. Only the final page can be dropped,
                // so these ranks match the Pages positions. E.g. summary, A, and a last page B
                // with no infos give indexes 0 and 1.
                var pagesToReadCount = Pages
                    .Where(p => !p.IsLastPage || (p.IsLastPage && p.Infos.Count > 0)).Select((p, index) => index)
                    .ToList();
                // True when every such index was visited; if the summary is the only page and has
                // no infos, the list is empty and the result is true.
                var allSeen = pagesToReadCount.TrueForAll(p => _seenPages.Contains(p));
                // new Version throws on a string that is not a valid version, which happens before
                // the popups are closed.
                ReleaseNotesService.OnReleaseNotesClosed(new Version(Version), allSeen);
                await ServicesManager.DisplayPopupService.CloseAllPopupAsync();
                GC.Collect();
                return true;
            }
            return false;
        }

        public async Task OpenPreviousRNI()
        {
            // The previous notes open only after this popup is confirmed closed; if the user
            // declines, the current notes stay shown.
            var close = await Close();
            if (close)
            {
                await ReleaseNotesService.OpenReleaseNotes(new Version(ReleaseNotes.PreviousVersion));
            }
        }
    }
}
