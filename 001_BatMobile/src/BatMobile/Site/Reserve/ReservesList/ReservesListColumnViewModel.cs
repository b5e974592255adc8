/*
 * Represents one column of the reserves list. It holds the column's sort state, visibility, width
 * and filter highlight, and exposes commands for sorting, filtering by a tapped reserve and
 * toggling visibility. When visibility changes, the column calls back into its owning template
 * view model, which resizes the grid and saves the column choice. Filter status comes from a
 * filter view model that is looked up lazily by title and watched through a weak event handler, so
 * InitFilterIfNeeded must run before IsFiltered can be true and before Unload has anything to
 * detach.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.Item;
using BatMobile.SDK.Controls.Filters;

using Xamarin.Forms;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.Forms.Core.Values;


namespace BatMobile.Site.Reserve.ReservesList
{
    public class ReservesListColumnViewModel : ObservableObject
    {
        private readonly IField _field;
        private readonly ReservesListColumnsTemplateViewModel _columnsViewModel;
        private readonly ReservesListViewModelBase _listVM;
        /// <summary>
        /// Kept in a field so that Unload can remove the same handler instance it added.
        /// </summary>
        private WeakEventHandler<EventArgs> _filterVMClickSelectedChangedHandler;

        private ReservesListColumnSortState _sortState = ReservesListColumnSortState.NONE;
        public ReservesListColumnSortState SortState
        {
            get => _sortState;
            set
            {
                _sortState = value;
                OnPropertyChanged(nameof(SortState));
            }
        }

        public Color FilteredColor
        {
            get
            {
                // This depends on IsFiltered, so UpdateIsFiltered raises change notifications for
                // both properties together.
                return (IsFiltered) ? GetFilterColor(0.3) : Color.Transparent;
            }
        }

        public bool IsFiltered 
        {
            // Stays false until InitFilterIfNeeded has attached a filter view model.
            get => _filterVM != null && _filterVM.ClickSelected;
        } 
        
        private int _index;
        
        private bool _isSorted = false;

        public bool IsSorted
        {
            get
            {
                return _isSorted;
            }
            set
            {
                _isSorted = value;
                OnPropertyChanged(nameof(IsSorted));
            }
        }

        private FilterViewModelBase _filterVM;
        public string FilteredValue { get; set; }
        /// <summary>
        /// Recomputed through the value helper on every read; InitFilterIfNeeded compares this
        /// label with each filter's title.
        /// </summary>
        public virtual string Title => ReserveValueHelperFactory.GetHelper(_field).GetLabel();

        public string ColumnID => _field.Id;

        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        public IField Field => _field;

        public GridLength DefaultColumn { get; set; }

        /// <summary>
        /// A hidden column collapses to zero width while DefaultColumn keeps its star width, so
        /// showing the column again restores its original size.
        /// </summary>
        public GridLength CurrentColumnDefinition => IsVisible ? DefaultColumn : new GridLength(0);

        private bool _isVisible = true;
        
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Notification and the template callback fire only on a real change, so assigning
                // the current value does nothing.
                bool canChange = _isVisible != value;
                _isVisible = value;
                if (canChange) {
                    OnPropertyChanged(nameof(IsVisible));
                    // The template writes the new width into the grid definition at Index, so
                    // Index must match the column's position in the grid.
                    _columnsViewModel.SetColumnIsVisible(this);
                }

            }
        }

        private bool _canBeHidden;
        public bool CanBeHidden
        {
            get => _canBeHidden;
            set
            {
                _canBeHidden = value;
                OnPropertyChanged(nameof(CanBeHidden));
            }
        }

        public Command ToggleVisibilityCommand { get; set; }
        public Command SortCommand {get; set;}
        public MutexAsyncCommand<ReserveItemViewModel> FilterCommand {get; set;}

        public ReservesListColumnViewModel(ReservesListColumnsTemplateViewModel columnsViewModel, IField field, Action<string> sortAction, ReservesListViewModelBase listViewModel, bool canBeHidden = true)
        {
            _columnsViewModel = columnsViewModel;
            _field = field;
            _listVM = listViewModel;
            
            
            SortState= ReservesListColumnSortState.NONE;
            DefaultColumn = new GridLength(1, GridUnitType.Star);
            CanBeHidden = canBeHidden;

            // Only the column ID is passed on; the caller's action performs the sort.
            SortCommand = new Command(() => sortAction(ColumnID));
            FilterCommand = new MutexAsyncCommand<ReserveItemViewModel>(r => FilterColumn(r));
            ToggleVisibilityCommand = new Command(ToggleVisibility);
        }

        private void FilterVM_ClickSelectedChanged(object sender, System.EventArgs e)
        {
            UpdateIsFiltered();
        }

        private void ToggleVisibility()
        {
            IsVisible = !IsVisible;
        }

        private Color GetFilterColor(double addLumRatio)
        {
            return ((Color)Application.Current.Resources["AppColor"]).AddLuminosity(addLumRatio);
        }

        private async Task FilterColumn(ReserveItemViewModel reserve)
        {
            _listVM.IsLoading = true;
            // The tapped reserve's value for this column is converted to a string and becomes the
            // filter value.
            FilteredValue = ReserveValueHelperFactory.GetHelper(Field).ValueToString((IFormValues)reserve.Model);
            // The filter is applied first and the list is then refreshed; IsLoading is cleared
            // only after both awaits finish.
            await _listVM.FiltersVM.FilterColumn(Field.Id, FilteredValue);
            await _listVM.RefreshReservesWithFiltersAsync();
            _listVM.IsLoading = false;
        }

        public void UpdateIsFiltered()
        {
            OnPropertyChanged(nameof(IsFiltered));
            OnPropertyChanged(nameof(FilteredColor));
        }

        public void InitFilterIfNeeded()
        {
            if (_filterVM == null)
            {
                // The first filter whose title equals this column's title is used.
                _filterVM = _listVM.FiltersVM.Filters.FirstOrDefault(f => f.Title.Equals(this.Title));
                _filterVMClickSelectedChangedHandler = new WeakEventHandler<EventArgs>(FilterVM_ClickSelectedChanged);
                _filterVM.ClickSelectedChanged += _filterVMClickSelectedChangedHandler.Handler;
            }
        }

        public void Unload()
        {
            // A handler exists only if InitFilterIfNeeded has run, so columns that were never
            // initialised skip the detach.
            if (_filterVMClickSelectedChangedHandler != null)
            {
                _filterVM.ClickSelectedChanged -= _filterVMClickSelectedChangedHandler.Handler;
            }
        }

        public void InitIsVisible(bool isVisible)
        {
            // Unlike the IsVisible setter, this skips SetColumnIsVisible, so no width update,
            // filter reset or save happens; callers then rebuild widths with
            // UpdateColumnsDefinitions.
            _isVisible = isVisible;
            OnPropertyChanged(nameof(IsVisible));
        }
    }
}
