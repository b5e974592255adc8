/*
 * Holds one column header of the synchronization history grid: its id, its title and its sort
 * state, and each setter raises a property change. NextSortState advances the state when the
 * column is tapped.
 */
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Reserve.ReservesList;

namespace BatMobile.Synchronization.SynchronizationHistory
{
    public class SynchronizationHistoryTitleViewModel : ObservableObject
    {
        /// <summary>
        /// The id matches the header's index in the parent's title collection and its grid column.
        /// </summary>
        private int _id;
        private string _title;
        private ReservesListColumnSortState _sortState;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged();
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }
        public ReservesListColumnSortState SortState
        {
            get
            {
                return _sortState;
            }
            set
            {
                _sortState = value;
                OnPropertyChanged();
            }
        }
        public SynchronizationHistoryTitleViewModel(int id, string title)
        {
            Id = id;
            Title = title;
        }
        /// <summary>
        /// Moves NONE or DESCENDING to ASCENDING, and ASCENDING to DESCENDING. After a reset to
        /// NONE, taps therefore go ascending, descending, ascending. NONE is never produced, and
        /// any other value is left unchanged.
        /// </summary>
        public void NextSortState()
        {
            switch (SortState)
            {
                case ReservesListColumnSortState.NONE:
                case ReservesListColumnSortState.DESCENDING:
                    SortState = ReservesListColumnSortState.ASCENDING;
                    break;
                case ReservesListColumnSortState.ASCENDING:
                    SortState = ReservesListColumnSortState.DESCENDING;
                    break;
            }
        }
    }
}
