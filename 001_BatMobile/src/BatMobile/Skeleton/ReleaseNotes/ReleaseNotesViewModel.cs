using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.ReleaseNotes
{
    /// <summary>
    /// RNI view model.
    /// </summary>
    public class ReleaseNotesViewModel : ObservableObject
    {
        /// <summary>
        /// Page 0 is the summary, which is on screen when the popup opens without Position ever
        /// being set, so it starts out as already seen.
        /// </summary>
        List<int> _seenPages = new List<int> { 0 };
        /// <summary>
        /// Release Notes informations.
        /// </summary>
        public ReleaseNotes ReleaseNotes { get; private set; }
        /// <summary>
        /// Release version title.
        /// </summary>
        public string Titre { get { return ReleaseNotes.Titre; } }
        /// <summary>
        /// Release version.
        /// </summary>
        public string Version { get { return ReleaseNotes.Version; } }
        /// <summary>
        /// Label before the previous version to display.
        /// </summary>
        public string PreviousVersionLabel { get { return Wording.ReleaseNotes.mainTitle + " " + ReleaseNotes.PreviousVersion; } }
        /// <summary>
        /// Release informations.
        /// </summary>
        public List<ReleaseNoteInfo> Infos { get { return ReleaseNotes.Infos; } }
        /// <summary>
        /// Release informations.
        /// </summary>
        public ObservableCollectionExtended<ReleaseNoteInfoViewModel> InfosVM { get; set; }
        /// <summary>
        /// Release image.
        /// </summary>
        public string ImagePath { get { return ReleaseNotes.ImagePath; } }
        /// <summary>
        /// Release video.
        /// </summary>
        public string VideoPath { get { return ReleaseNotes.VideoPath; } }
        /// <summary>
        /// Release animation.
        /// </summary>
        public string AnimationFile { get { return ReleaseNotes.AnimationFile; } }
        /// <summary>
        /// Release notes.
        /// </summary>
        public List<ReleaseNote> Notes { get { return ReleaseNotes.Notes; } }
        /// <summary>
        /// Current animation for the current page
        /// </summary>
        public string CurrentAnimation { get { return Pages.Count <= _position?"construction_site.json":Pages[_position].AnimationFile; } }
        /// <summary>
        /// Current subtitle for the current page
        /// </summary>
        public string Subtitle { get { return Pages.Count <= _position ||_position == 0 ? string.Empty : Pages[_position].Titre; } }

        int _position;
        /// <summary>
        /// Position represent the current position of the page.
        /// </summary>
        public int Position
        {
            get
            {
                return _position;
            }

            set
            {
                // CurrentAnimation and Subtitle are computed from _position, so they are re-raised
                // together with Position.
                _position = value;
                OnPropertyChanged(nameof(Position));
                OnPropertyChanged(nameof(CurrentAnimation));
                OnPropertyChanged(nameof(Subtitle));
                // Each page index is stored once, however many times the user swipes back to it.
                if (!_seenPages.Contains(_position))
                    _seenPages.Add(_position);
            }
        }

        /// <summary>
        /// Pages of the inforamtions.
        /// </summary>
        public ObservableCollectionExtended<ReleaseViewModel> Pages { get; set; }

        /// <summary>
        /// Command to close the popup.
        /// </summary>
        public MutexAsyncCommand ClosePopupCommand { get; set; }
        /// <summary>
        /// Command to execut for the button previous RNI.
        /// </summary>
        public MutexAsyncCommand OpenPreviousRNICommand { get; set; }

        /// <summary>
        /// Constructor of RNIViewModel.
        /// </summary>
        public ReleaseNotesViewModel(ReleaseNotes notes)
        {
            this.ReleaseNotes = notes;
            ClosePopupCommand = new MutexAsyncCommand(Close);
            // This command can only run when the notes name a previous version.
            OpenPreviousRNICommand = new MutexAsyncCommand(OpenPreviousRNI, () => !string.IsNullOrEmpty(ReleaseNotes.PreviousVersion));
            // Only the final note is flagged as the last page. With three notes, the third one
            // gets true.
            var listRNI = Notes.Select(n => new ReleaseViewModel(n, Notes.IndexOf(n) == Notes.Count - 1)
                                   {
                                       ClosePopupCommand = ClosePopupCommand,
                                       OpenPreviousRNICommand = OpenPreviousRNICommand,
                                       PreviousVersionLabel = PreviousVersionLabel
                                   }).ToList();
            // The summary is inserted after the note pages are built, so it always sits at index
            // 0. It is the last page only when there are no notes, and it is the only page without
            // OpenPreviousRNICommand.
            listRNI.Insert(0, new ReleaseSummaryViewModel(ReleaseNotes, ReleaseNotes.MainNews, Notes.Count < 1) { ClosePopupCommand = ClosePopupCommand });
            Pages = new ObservableCollectionExtended<ReleaseViewModel>(listRNI);
            InfosVM = new ObservableCollectionExtended<ReleaseNoteInfoViewModel>(Infos.Select(info => new ReleaseNoteInfoViewModel(info)));
        }
        /// <summary>
        /// Close this instance.
        /// </summary>
        public async Task<bool> Close()
        {
            // If the user answers no, nothing is cleared or tracked and the popup stays open.
            if (await ApplicationServices.Messager.MessageAsync("", String.Format(Wording.ReleaseNotes.exit, Version), Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                foreach (var item in Pages)
                {
                    item.VideoResource = null;
                }
                // A last page with no infos does not count. The remaining pages are renumbered
                // from 0. For example, with four pages where the last one has no infos, positions
                // 0, 1 and 2 must all be in _seenPages. With no notes the list is empty and the
                // result is true.
                SegmentAnalyticsService.TrackReleaseNotes(Pages.Where(p => p.IsLastPage == false || (p.IsLastPage && p.Infos.Count > 0)).Select((p,index) => index).ToList().TrueForAll(p => _seenPages.Contains(p)), Version);
                await DisplayPopupService.Instance.CloseAllPopupAsync();
                GC.Collect();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the previous RNI.
        /// </summary>
        public async Task OpenPreviousRNI()
        {
            // The previous version's notes are opened only after the user has confirmed closing
            // this popup.
            if (await Close())
            {
                await ApplicationServices.DisplayReleaseNotes(ReleaseNotes.PreviousVersion);
            }
        }
    }
}
