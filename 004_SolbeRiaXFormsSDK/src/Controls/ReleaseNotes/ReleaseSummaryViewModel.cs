/*
 * Summary page shown first in the popup. It views the ReleaseNotes object itself through the base
 * page model and turns the main news into info view models. It picks the summary animation,
 * falling back to a default file when none is set.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseSummaryViewModel : ReleaseViewModel
    {
        public const string DEFAULT_ANIMATION = "construction_site.json";

        /// <summary>
        /// Null if the model is a plain ReleaseNote; this page's constructor only accepts
        /// ReleaseNotes.
        /// </summary>
        public ReleaseNotes ReleaseNotesModel => this.Model as ReleaseNotes; 

        public ObservableCollection<ReleaseNoteInfoViewModel> NotesVM { get; set; }
        public string SummaryAnimationFile
        {
            get
            {
                if(!String.IsNullOrEmpty(ReleaseNotesModel.SummaryAnimationFile))
                {
                    return ReleaseNotesModel.SummaryAnimationFile;
                }
                return DEFAULT_ANIMATION;
            }
        }
        /// <summary>
        /// The animation shows only when the page has neither a video path nor an image path.
        /// </summary>
        public bool AnimationVisible => VideoVisible == false && ImageVisible == false;

        public ReleaseSummaryViewModel(ReleaseNotes notes, bool isLastPage) : base(notes, isLastPage)
        {
            NotesVM = new ObservableCollection<ReleaseNoteInfoViewModel>(notes.MainNews.Select(n => new ReleaseNoteInfoViewModel(n)).ToList());
        }
    }
}
