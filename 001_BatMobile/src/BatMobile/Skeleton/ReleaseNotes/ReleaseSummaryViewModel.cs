using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BatMobile.Skeleton.ReleaseNotes
{
    /// <summary>
    /// RNI page summary view model.
    /// </summary>
    public class ReleaseSummaryViewModel : ReleaseViewModel
    {
        /// <summary>
        /// Bindable main news.
        /// </summary>
        public ObservableCollection<SummaryNewsViewModel> NotesVM { get; set; }

        /// <summary>
        /// Constructor of RNISummaryViewModel.
        /// </summary>
        public ReleaseSummaryViewModel(ReleaseNote releaseSummary, List<SummaryNews> notes, bool isLastPage) : base(releaseSummary, isLastPage)
        {
            // Each main news item gets its own view model, so the summary page binds to NotesVM
            // rather than to the raw list.
            NotesVM = new ObservableCollection<SummaryNewsViewModel>(notes.Select(n => new SummaryNewsViewModel(n)).ToList());
        }
    }
}
