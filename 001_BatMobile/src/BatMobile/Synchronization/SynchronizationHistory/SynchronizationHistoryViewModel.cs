/*
 * Shows the locally stored synchronization errors in a two-column grid with filtering and sorting.
 * LoadVMAsync wraps each error returned by the accessor into SynchronizationErrorList and copies
 * the list into FilteredSynchronizationErrorCollection. It then adds the type and date headers,
 * and only after that builds the filters. When the filters drawer closes with changed filters, the
 * displayed collection is rebuilt from the full list and Sort runs again for the last sorted
 * column. Sort reorders the displayed collection and passes it through RefreshCollection, which
 * applies the filters again, so sorting never brings back filtered-out errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Services;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Controls.Filters.Filter;
using Xamarin.Forms;

namespace BatMobile.Synchronization.SynchronizationHistory
{
    public class SynchronizationHistoryViewModel : PageSkeletonViewModelBase
    {

        /// <summary>
        /// These ids double as indexes into SynchronizationErrorTitleCollection and as the grid
        /// columns of the page (the type first, then the date), so titles must be added in the
        /// order of their ids.
        /// </summary>
        public static readonly int DATEID  = 1;
        public static readonly int TYPEID  = 0;

        /// <summary>
        /// Filtres
        /// </summary>
        private WeakEventHandler<EventArgs> _filterDrawerClosedHandler;
        protected FiltersDrawer _filtersDrawer;
        public FiltersViewModel FiltersVM { get; set; }

        /// <summary>
        /// Full, unfiltered list. The filter data and AnyErrors read it, and filter changes restart
        /// from it.
        /// </summary>
        public List<SynchronizationHistoryItemViewModel> SynchronizationErrorList;
        public ObservableCollectionExtended<SynchronizationHistoryItemViewModel> FilteredSynchronizationErrorCollection { get; set; }
        public ObservableCollectionExtended<SynchronizationHistoryTitleViewModel> SynchronizationErrorTitleCollection { get; set; }
        public bool AnyFilteredErrors => FilteredSynchronizationErrorCollection != null && FilteredSynchronizationErrorCollection.Any();
        public bool AnyErrors => SynchronizationErrorList.Any();
        public Command SortCommand { get; set; }
        public MutexAsyncCommand OpenFiltersCommand { get; private set; }
        public override string NavigationId => "synchronization_history";

        /// <summary>
        /// -1 means no column has been sorted yet. Sort stores the last column id here so that a
        /// filter change can sort again.
        /// </summary>
        private int _currentSortId = -1;

        public SynchronizationHistoryViewModel() : base(true)
        {
            _filterDrawerClosedHandler = new WeakEventHandler<EventArgs>(FiltersDrawer_OnDrawerClosed);
            SynchronizationErrorList = new List<SynchronizationHistoryItemViewModel>();
            FilteredSynchronizationErrorCollection = new ObservableCollectionExtended<SynchronizationHistoryItemViewModel>();
            SynchronizationErrorTitleCollection = new ObservableCollectionExtended<SynchronizationHistoryTitleViewModel>();
            OpenFiltersCommand = new MutexAsyncCommand(OpenFiltersAsync);
            // The command parameter is the column id, TYPEID or DATEID.
            SortCommand = new Command<int>(id => Sort(id));
        }

        private async Task OpenFiltersAsync()
        {
            await DisplayPopupService
                                .Instance
                                .PushPopupAsync(_filtersDrawer);
        }

        /// <summary>
        /// Reads and wraps the stored errors inside Task.Run. The list is filled in that task and
        /// returned only after the task completes.
        /// </summary>
        private async Task<IEnumerable<SynchronizationHistoryItemViewModel>> GetSynchronizationHistoryItemViewModels()
        {
            List<SynchronizationHistoryItemViewModel> synchronizationHistoryItemViewModels = new List<SynchronizationHistoryItemViewModel>();
            await Task.Run(async () =>
            {
                foreach (var synchronizationError in await SynchronizationErrorAccessor.GetSynchronizationErrorsAsync())
                {
                    synchronizationHistoryItemViewModels.Add(new SynchronizationHistoryItemViewModel(synchronizationError));
                }
            });

            return synchronizationHistoryItemViewModels;
        }

        private void FiltersDrawer_OnDrawerClosed(object sender, EventArgs e)
        {
            // Does nothing unless the filters changed. The flag is reset afterwards, so the next
            // close without changes skips the work.
            if (FiltersVM.HasChanged)
            {


                // Starts from the full list, not the displayed one, so errors hidden by earlier
                // filters can reappear.
                RefreshCollection(SynchronizationErrorList);
                if (_currentSortId != -1)
                {
                    Sort(_currentSortId);
                }
                FiltersVM.ResetHasChanged();
            }
        }

        /// <summary>
        /// Builds a type filter fed with one entry per error's Type, and a date filter whose range
        /// comes from the errors' dates. Both match items through GetSourceString, which reads the
        /// item's Type or Date as text.
        /// </summary>
        private IEnumerable<FilterViewModelBase> GetFilterItems()
        {
            List<FilterViewModelBase> filters = new List<FilterViewModelBase>()
            {
                new StringFilterViewModel("", Wording.Business.type, false, true)
                {
                    GetDataAsync = async () => SynchronizationErrorList.Select(synchronizationError=>new FilterItem(synchronizationError.Type, synchronizationError.Type)).ToList(),
                    GetSourceString = s => (s as SynchronizationHistoryItemViewModel).Type
                },
                new DateFilterViewModel("", Wording.Business.date, false, true)
                {
                    GetDateDataAsync = async () => GetDatesForSynchronizationErrors(),
                    GetDataAsync = async () => new List<DateFilterItem>()
                    {
                        new DateFilterItem(Wording.Business.date, Wording.Business.date){IsValueDate = true}
                    },
                    GetSourceString = s => (s as SynchronizationHistoryItemViewModel).Date.ToString()
                },
            };

            return filters;
        }

        private (DateTime?, DateTime?) GetDatesForSynchronizationErrors()
        {
            // Both ends are cut to midnight by .Date. For example, errors at 09:30 on one day and
            // 18:00 two days later give 00:00 on the first day and 00:00 on the last day.
            var minDate = SynchronizationErrorList.Min(synchronizationError => synchronizationError.Date).Date;
            var maxDate = SynchronizationErrorList.Max(synchronizationError => synchronizationError.Date).Date;
            return (minDate, maxDate);
        }

        private void InitFilters()
        {
            // Must run before RefreshCollection or Sort, because they read FiltersVM.Filters. The
            // data callbacks read SynchronizationErrorList only when they are called.
            FiltersVM = new FiltersViewModel();
            FiltersVM.LoadVM(GetFilterItems());
            _filtersDrawer = new FiltersDrawer(FiltersVM);
            _filtersDrawer.OnDrawerClosed += _filterDrawerClosedHandler.Handler;
        }

        protected override Task UnloadAsync()
        {
            // Expects InitFilters to have run, since _filtersDrawer is only created there.
            _filtersDrawer.OnDrawerClosed -= _filterDrawerClosedHandler.Handler;
            return base.UnloadAsync();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct=default)
        {
            // The list is filled before the displayed copy is taken and before InitFilters builds
            // filters that read it.
            SynchronizationErrorList.AddRange(await GetSynchronizationHistoryItemViewModels());
            FilteredSynchronizationErrorCollection.AddRange(SynchronizationErrorList);
            SynchronizationErrorTitleCollection.Add(new SynchronizationHistoryTitleViewModel(TYPEID, Wording.Business.type));
            SynchronizationErrorTitleCollection.Add(new SynchronizationHistoryTitleViewModel(DATEID, Wording.Business.date));
            InitFilters();
            // The two computed flags change once the lists are filled, so their notifications are
            // raised here.
            OnPropertyChanged(nameof(AnyFilteredErrors));
            OnPropertyChanged(nameof(AnyErrors));
        }

        /// <summary>
        /// Clears the displayed collection and refills it with the elements of the given list that
        /// pass the current filters. The displayed order is the order in which
        /// ApplyFiltersToElements returns them.
        /// </summary>
        public void RefreshCollection(List<SynchronizationHistoryItemViewModel> synchronizationHistoryItemViewModels)
        {
            FilteredSynchronizationErrorCollection.Clear();
            FilteredSynchronizationErrorCollection.AddRange(FiltersHelper.ApplyFiltersToElements(synchronizationHistoryItemViewModels, FiltersVM.Filters));
            OnPropertyChanged(nameof(AnyFilteredErrors));
        }
        public void Sort(int id)
        {
            // Header ids equal their indexes, so every header except the chosen one is reset to
            // NONE.
            for (int i = 0; i < SynchronizationErrorTitleCollection.Count; i++)
            {
                if (i != id)
                {
                    SynchronizationErrorTitleCollection[i].SortState = ReservesListColumnSortState.NONE;
                }
            }

            var title = SynchronizationErrorTitleCollection[id];
            // Example: tapping the type header twice sorts by Type ascending, then descending.
            // Tapping the date header in between resets type to NONE, so its next tap is ascending
            // again.
            title.NextSortState();

            // NextSortState never yields NONE, so in practice this branch runs for ASCENDING
            // only.
            if (title.SortState.Equals(ReservesListColumnSortState.NONE) || title.SortState.Equals(ReservesListColumnSortState.ASCENDING))
            {
                // TYPEID sorts by the Type string, and any other id sorts by Date.
                if (id == TYPEID)
                {
                    // ToList is needed because RefreshCollection clears this collection before
                    // reading its argument, so a lazy query over it would find nothing.
                    RefreshCollection(FilteredSynchronizationErrorCollection.OrderBy(synchronizationError=>synchronizationError.Type).ToList());
                }
                else
                {
                    RefreshCollection(FilteredSynchronizationErrorCollection.OrderBy(synchronizationError => synchronizationError.Date).ToList());
                }
            }
            else
            {
                if (id == TYPEID)
                {
                    RefreshCollection(FilteredSynchronizationErrorCollection.OrderByDescending(synchronizationError => synchronizationError.Type).ToList());
                }
                else
                {
                    RefreshCollection(FilteredSynchronizationErrorCollection.OrderByDescending(synchronizationError => synchronizationError.Date).ToList());
                }
            }

            // Stored after sorting so that FiltersDrawer_OnDrawerClosed knows which column to sort
            // again.
            _currentSortId = id;
        }
    }
}
