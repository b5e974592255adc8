/*
 * Base view model for a presences list, where a subclass groups all assignations into keyed lists
 * and turns each group into an item view model. LoadVMAsync rebuilds Items, loading the items one
 * after another and subscribing to their changes. Any item change is re-raised as
 * AssignationChanged and refreshes the formatted head-count total, which sums the headcounts
 * across all items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Assignation;
using MoreLinq.Extensions;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists {
    public abstract class PresencesListViewModelBase : ObservableObject {
        private string? _title;
        private bool _isEmpty;
        private bool _isLoaded;

        public event EventHandler? AssignationChanged;
        public ObservableCollectionExtended<PresencesItemViewModelBase> Items { get; private set; }
        public string? Title {
            get => _title;
            set {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public bool IsEmpty {
            get => _isEmpty;
            set {
                _isEmpty = value;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }
        public bool IsLoaded {
            get => _isLoaded;
            set {
                _isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }
        public string TotalHeadCount {
            get {
                // Recomputed on every read, so the UI only shows a new total when TotalHeadCount
                // is announced.
                var items = Items?.Sum(item => item.GetTotalHeadCount()) ?? 0;
                return string.Format(Wording.Minutes.totalStaff, items);
            }
        }

        protected SiteMinuteViewModel _minuteVM;
        protected WeakEventHandler<EventArgs> _onAssignationChanged;

        public PresencesListViewModelBase(SiteMinuteViewModel minuteVM) {
            _minuteVM = minuteVM;
            Items = new ObservableCollectionExtended<PresencesItemViewModelBase>();
            _onAssignationChanged = new(OnAssignationChanged);
        }

        private void OnAssignationChanged(object sender, EventArgs e) {
            AssignationChanged?.Invoke(this, null);
            OnPropertyChanged(nameof(TotalHeadCount));
        }

        protected abstract Dictionary<string, List<AssignationMetadata>> GetAssignations(IEnumerable<AssignationMetadata> allAssignations);
        protected abstract PresencesItemViewModelBase BuildItem(List<AssignationMetadata> assignations);

        public async Task LoadVMAsync(IEnumerable<AssignationMetadata> allAssignations) {
            // Items is cleared first so a reload replaces the rows rather than appending to them.
            // The new items are built in a local list and added in one batch once they are all
            // loaded.
            Items.Clear();
            var items = new List<PresencesItemViewModelBase>();
            foreach (var assignations in GetAssignations(allAssignations)) {
                var item = BuildItem(assignations.Value);
                items.Add(item);
                await item.LoadVMAsync();
                // The item is subscribed through the weak handler only after its own loading
                // finishes, so changes raised while it loads are not forwarded.
                item.AssignationChanged += _onAssignationChanged.Handler;
            }
            IsEmpty = items.Count == 0;
            // Rows are sorted by Name with NaturalSortComparer, so the order of the dictionary
            // returned by GetAssignations is not kept.
            Items.AddRange(items.OrderBy(assignation => assignation.Name, new NaturalSortComparer()));
            OnPropertyChanged(nameof(TotalHeadCount));
            IsLoaded = true;
        }
    }
}
