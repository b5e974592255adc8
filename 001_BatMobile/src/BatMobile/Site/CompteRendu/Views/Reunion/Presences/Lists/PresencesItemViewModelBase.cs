/*
 * Base view model for one row of a presences list, built from a group of assignations. LoadVMAsync
 * runs the subclass's name step and then its info step, and subclasses fill Name, Infos and
 * SubItemsCount. A weak handler wraps OnGroupChanged, which re-raises any group change as
 * AssignationChanged for the owning list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Assignation;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists {
    public abstract class PresencesItemViewModelBase : ObservableObject {
        protected int _subItemsCount = default;
        protected string? _name;
        protected string? _infos;
        protected List<AssignationMetadata>? _assignations;
        protected SiteMinuteViewModel _minuteVM;
        protected WeakEventHandler<EventArgs> _onGroupChangedHandler;
        public event EventHandler? AssignationChanged;
        
        public int SubItemsCount {
            get => _subItemsCount;
            set {
                _subItemsCount = value;
                OnPropertyChanged(nameof(SubItemsCount));
                // HasSeveralSubItems is derived from the count, so it is announced again on every
                // change of the count.
                OnPropertyChanged(nameof(HasSeveralSubItems));
            }
        }

        public bool HasSeveralSubItems => SubItemsCount > 1;
        public string? Name {
            get => _name;
            set {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string? Infos {
            get => _infos;
            set {
                _infos = value;
                OnPropertyChanged(nameof(Infos));
            }
        }
        public MutexAsyncCommand OpenGroupPresencesCommmand { get; protected set; }

        public PresencesItemViewModelBase(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM) {
            _minuteVM = minuteVM;
            _assignations = assignations;
            OpenGroupPresencesCommmand = new(OpenGroupPresencesAsync);
            _onGroupChangedHandler = new(OnGroupChanged);
        }

        private void OnGroupChanged(object? sender, EventArgs e) {
            AssignationChanged?.Invoke(this, null);
        }

        protected abstract Task OpenGroupPresencesAsync();
        /// <summary>
        /// Sums each assignation's Headcount, counting a null assignation or a null headcount as 0,
        /// then truncates the total: 2.5 + 1 gives 3.5, which returns 3.
        /// </summary>
        public int GetTotalHeadCount() => (int)(_assignations?.Sum(assignation => assignation?.Headcount ?? 0d) ?? 0d);

        public async Task LoadVMAsync() {
            await SetItemNameAsync();
            await SetItemInfosAsync();
            // Raised again after both steps so that bindings see the count the info step produced.
            OnPropertyChanged(nameof(HasSeveralSubItems));
        }

        protected abstract Task SetItemNameAsync();

        protected abstract Task SetItemInfosAsync();
    }
}
