/*
 * Drives one export pipeline row in a reports inbox. The class is itself the observable list of
 * job rows currently shown, while `_exportJobs` caches every visible job loaded for the pipeline.
 * Jobs load lazily when the row is first expanded or selected: `LoadVMIfNeededAsync`, then
 * `LoadVMAsync`, `LoadDataAsync` and `UpdateJobs`, which applies the inbox search and filters and
 * then sorts the rows. Selection flows both ways: setting `IsSelected` pushes the value down to
 * enabled rows, and job events come back through a weak handler that recomputes `IsSelected` and
 * re-raises `SelectionChanged`. The download, GED import and retry commands share a loading flag
 * set on the pipeline and on each loaded job, and subclasses supply the retry call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Wording;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.SDK.Controls.Filters.Filter;
using BatMobile.Utils;
using BatMobile.Site;
using BatMobile.Modules;
using BatMobile.Skeleton;
using BatMobile.SkeletonImpl.Users;
using BatMobile.SDK.Search;
using BatMobile.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Export.Jobs
{
    using Skeleton = BatMobile.Wording.Skeleton;

    public abstract class ExportPipelineViewModelBase : ObservableCollectionExtended<ExportJobViewModel>, IReportInboxSelectable, INotifyPropertyChanged
    {
        bool _isExpanded;

        bool _isSelected;

        bool _isLoaded;

        bool _isLoading;

        /// <summary>
        /// Built once so the same `Handler` instance is added in `LoadDataAsync` and removed in
        /// `Unload`; removal only works when the delegate matches.
        /// </summary>
        private WeakEventHandler<EventArgs> _selectionChangedHandler;



        /// <summary>
        /// Null until `LoadDataAsync` runs, and several members treat null as "not loaded yet". It
        /// holds only jobs whose model is visible.
        /// </summary>
        List<ExportJobViewModel> _exportJobs;

        List<DropDownItem> _actionItems;

        readonly ReportsInboxViewModel _inboxViewModel;

        private string _contextName;


        /// <summary>
        /// `RetryAsync` raises `RetryExecuted` and shows the success notification only when this
        /// returns `Success`.
        /// </summary>
        protected abstract Task<HandleWebServiceStatus> RetryExportPipelineAsync();

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Hides the inherited event. Because the class lists `INotifyPropertyChanged` again,
        /// interface subscribers also bind to this event, so they receive only what
        /// `OnPropertyChanged` raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RetryExecuted;
        #region bindable members

        public ExportPipeline Model { get; set; }

        public string Name => Model.Name;

        public string Date => Model.Date.ToLocalTime().ToString("g");

        public string Type => Model.ExportType.GetValueToString();

        public string ContextName
        {
            get => _contextName;
            set
            {
                _contextName = value;
                OnPropertyChanged(nameof(ContextName));
            }
        }

        /// <summary>
        /// Counts jobs in a final status, not only finished ones. For example, 3 final jobs out of
        /// 5 gives "3/5"; before loading it gives an empty string.
        /// </summary>
        public string Progression => _exportJobs != null ? $"{_exportJobs.Count(job => job.Model.ExportStatus.IsFinalStatus())}/{_exportJobs.Count}" : string.Empty;

        /// <summary>
        /// Requires every job to be `Finished`. If one job `Failed` and the rest are finished, both
        /// this and `IsProgressionNotCompleted` are false.
        /// </summary>
        public bool IsProgressionCompleted => IsProgressionRelevant && _exportJobs.All(job => job.Model.ExportStatus == ExportStatus.Finished);

        public bool IsProgressionNotCompleted => IsProgressionRelevant && _exportJobs.Any(job => !job.Model.ExportStatus.IsFinalStatus());

        public bool IsProgressionRelevant => _exportJobs != null && _exportJobs.Any();

        public bool AnyError => IsProgressionRelevant && _exportJobs.Any(job => job.Model.ExportStatus == ExportStatus.Failed);

        /// <summary>
        /// Always wrapped in parentheses, for example "(2)", and "(0)" before loading.
        /// </summary>
        public string ErrorsCount => $"({_exportJobs?.Count(job => job.Model.ExportStatus == ExportStatus.Failed) ?? 0})";

        /// <summary>
        /// Reads the displayed rows, not the cached full list.
        /// </summary>
        public bool AnyVisibleJobs => this.Any();

        public bool IsExpanded
        {
            // Reads as collapsed while loading. The `IsLoading` setter raises `IsExpanded` as well
            // so that bindings see this change.
            get => _isExpanded && !IsLoading;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality guard stops a loop: `Job_SelectionChanged` sets this property,
                // which would otherwise push the selection back down to every job.
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // Runs without awaiting. Jobs are loaded first, so selecting a collapsed pipeline
                // also selects its rows once they are shown.
                _ = ApplyJobsSelectionAsync(value);
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsEnabled => true;

        /// <summary>
        /// Rebuilt on each read, so only actions whose command can run right now are offered.
        /// </summary>
        public List<DropDownItem> ActionItems => _actionItems.Where(ai => ai.Command.CanExecute(ai.CommandParameter)).ToList();
        #endregion
        #region commands

        public Command ToggleExpansionCommand { get; set; }

        public MutexAsyncCommand DownloadJobsCommand { get; set; }

        public MutexAsyncCommand AddJobsToGEDCommand { get; set; }

        public MutexAsyncCommand RetryCommand { get; set; }
        #endregion

        public bool CanUserAddToGed { get; set; } = false;

        #region constructors
        protected ExportPipelineViewModelBase(ExportPipeline model, ReportsInboxViewModel inboxVM)
        {
            _selectionChangedHandler = new WeakEventHandler<EventArgs>(Job_SelectionChanged);


            _inboxViewModel = inboxVM;
            Model = model;

            DownloadJobsCommand = new MutexAsyncCommand(DownloadJobsAsync, () => IsAnyFinishedConcernedJobs());
            // `CanUserAddToGed` stays false until `LoadDataAsync` resolves the permission.
            // Subcontractors are excluded, and at least one finished job is needed.
            AddJobsToGEDCommand = new MutexAsyncCommand(AddJobsToGedAsync, () => CanUserAddToGed && !UserExtensions.IsSubcontractor(Session.CurrentUser) && IsAnyFinishedConcernedJobs());
            // Relaunch is never available for `Custom` exports.
            RetryCommand = new MutexAsyncCommand(RetryAsync, () => Model.ExportType != Report.Custom);
            _actionItems = new List<DropDownItem>
            {
                new DropDownItem(Business.gedImportDocument, AddJobsToGEDCommand)
                {
                    Icon = "\uf56f"
                },
                new DropDownItem(Skeleton.download, DownloadJobsCommand)
                {
                    Icon = "\uf019"
                },
                new DropDownItem(Skeleton.relaunch, RetryCommand)
                {
                    Icon = "\uf01e"
                }
            };
            ToggleExpansionCommand = new Command(ToggleExpansion);
        }

        private bool IsAnyFinishedConcernedJobs()
        {
            // When expanded, the displayed rows are checked. Otherwise the searched and filtered
            // subset of the cache is checked, which is empty before loading. Note that
            // `IsExpanded` reads false during loading.
            var concernedJobs = IsExpanded ? (IEnumerable<ExportJobViewModel>)this : GetConcernedJobs();

            return concernedJobs.Any(job => job.IsFinished);
        }

        void SetIsLoading(bool isLoading)
        {
            IsLoading = isLoading;
            // Pushes the flag to each cached job as well, so the rows show the same busy state.
            _exportJobs?.ForEach(jobVM => jobVM.IsLoading = isLoading);
        }

        void ToggleExpansion()
        {
            if (!IsExpanded)
            {
                IsExpanded = true;
                _ = LoadVMIfNeededAsync();
            }
            else
            {
                Close();
            }

        }

        void Close()
        {
            IsExpanded = false;
            // Resetting `_isLoaded` makes the next expansion rebuild the rows, while the
            // `_exportJobs` cache is kept and not fetched again.
            _isLoaded = false;
            Clear();
        }

        void Job_SelectionChanged(object sender, EventArgs e)
        {
            // Only enabled rows count. With no enabled rows, both `All` checks pass, so
            // `IsSelected` becomes true and then false. With a mixed selection it stays unchanged.
            var visibleJobs = this.Where(job => job.IsEnabled).ToList();

            if (visibleJobs.All(job => job.IsSelected))
            {
                IsSelected = true;
            }
            if (visibleJobs.All(job => !job.IsSelected))
            {
                IsSelected = false;
            }
            SelectionChanged?.Invoke(null, EventArgs.Empty);
        }

        private async Task ApplyJobsSelectionAsync(bool selected)
        {
            await LoadVMIfNeededAsync();
            this.Where(job => job.IsEnabled).ForEach(job => job.IsSelected = selected);

        }


        async Task DownloadJobsAsync()
        {
            SetIsLoading(true);
            // Uses the same source rule as `IsAnyFinishedConcernedJobs`, keeping only finished
            // jobs.
            var jobs = IsExpanded ? this.Where(job => job.IsFinished) : this.GetConcernedJobs().Where(job => job.IsFinished);
            var exportFiles = jobs.Select(jobVM => jobVM.Model).ToList();

            // The confirmation shows the file count and the total of the jobs' `Length` values in
            // readable form. Downloading starts only on "yes".
            if (await Messager.MessageAsync(String.Empty, string.Format(Skeleton.downloadMultipleFilesConfirm, exportFiles.Count) + " (" + exportFiles.Sum(ejvm => ejvm.Length).GetReadableFromSize() + ")", Skeleton.yes, Skeleton.no))
            {
                exportFiles.DownloadJobsDocumentAsync();
            }

            SetIsLoading(false);
        }

        async Task AddJobsToGedAsync()
        {
            SetIsLoading(true);

            // Materialised once, so the confirmed count and the imported set are the same list.
            var exportFiles = (IsExpanded ? this.Where(job => job.IsFinished) : this.GetConcernedJobs().Where(job => job.IsFinished)).ToList();
            if (await Messager.MessageAsync(string.Empty, string.Format(Business.gedImportDocumentsConfirm, exportFiles.Count) + " ", Skeleton.yes, Skeleton.no))
            {
                var status = await exportFiles.Select(ejvm => ejvm.Model).AddJobsToGedAsync();
                if (status == HandleWebServiceStatus.CriticalError)
                {
                    SetIsLoading(false);
                    return;
                }
            }

            SetIsLoading(false);
        }

        async Task RetryAsync()
        {
            SetIsLoading(true);

            if (await Messager.MessageAsync(string.Empty, Business.relaunchExportConfirm, Skeleton.yes, Skeleton.no) == true)
            {
                var exportStatus = await RetryExportPipelineAsync();
                if (exportStatus == HandleWebServiceStatus.Success)
                {
                    RetryExecuted?.Invoke(this, EventArgs.Empty);
                    await NotificationPopup.LaunchNewNotificationAsync(Business.relaunchExportSuccess, NotificationMode.Success);
                }
            }

            SetIsLoading(false);
        }

        async Task LoadVMAsync()
        {
            SetIsLoading(true);

            // A cached list is reused, and only the displayed rows are rebuilt.
            if (_exportJobs == null)
            {
                await LoadDataAsync();
            }

            UpdateJobs();
            SetIsLoading(false);
        }


        IEnumerable<ExportJobViewModel> GetConcernedJobs(bool forceSearch = false)
        {
            // Before loading, an empty list is returned rather than null.
            if (_exportJobs == null) return new List<ExportJobViewModel>();

            var jobs = new List<ExportJobViewModel>(_exportJobs);
            // `forceSearch` runs each job's search even when the search word is blank.
            if (forceSearch || !string.IsNullOrWhiteSpace(_inboxViewModel.InboxDisplayer.SearchingWord))
            {
                jobs = jobs.Where(job => job.ApplySearch(_inboxViewModel.InboxDisplayer.SearchingWord)).ToList();
            }
            if (_inboxViewModel.FiltersManager != null)
            {
                // Applies only the inbox filters in the "Job_ReportsInboxFilters" category, and
                // only when a filter manager exists.
                jobs = FiltersHelper.ApplyFiltersToElements(jobs, _inboxViewModel.FiltersService.GetFiltersByCategory(_inboxViewModel.FiltersManager.Filters, "Job_ReportsInboxFilters")).ToList();
            }
            return jobs;
        }

        async Task<IAffectationsSource> GetContextAsync()
        {
            IAffectationsSource context = null;
            // For `Custom` exports the root id is tried as a `SiteGroup` first. A null result, or
            // any other export type, falls back to a `SiteModel` lookup.
            if (Model.ExportType == Report.Custom)
            {
                context = await LazySerialization.GetAsync<SiteGroup>(Model.IdRoot).NoSync();
            }
            context = context ?? await LazySerialization.GetAsync<SiteModel>(Model.IdRoot).NoSync();
            return context;
        }

        #endregion

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region public members

        /// <summary>
        /// Rebuilds the displayed rows from the cache, sorted by `ExportStatusComparer` and then by
        /// name. When called from `LoadVMAsync`, `IsExpanded` reads false because loading is in
        /// progress, so the clear branch is skipped.
        /// </summary>
        public void UpdateJobs(bool forceSearch = false)
        {
            if (!IsExpanded)
            {
                IsExpanded = true;
            }
            else
            {
                Clear();
            }

            var jobs = GetConcernedJobs(forceSearch);
            AddRange(jobs
                .OrderBy(job => job.Status, new ExportStatusComparer())
                .ThenBy(job => job.Name)
                .ToList()
            );

            OnPropertyChanged(nameof(AnyVisibleJobs));

            // Set on the backing fields without notification; the setter call above has already
            // raised `IsExpanded` when the row was collapsed.
            _isExpanded = true;
            _isLoaded = true;
        }

        public void RefreshVisibleJobs()
        {
            if (IsExpanded)
            {
                UpdateJobs();
            }
        }

        public IEnumerable<ExportJobViewModel> GetAvailableJobs()
        {
            // Returns the cached full list, or null before loading.
            return _exportJobs;
        }

        public async Task RefreshJobAsync(ExportJob job)
        {
            SetIsLoading(true);
            if (_exportJobs == null)
            {
                await LoadDataAsync();
            }
            // Jobs are matched by id with ordinal string equality. A job that is not in the cache
            // leaves everything unchanged except the loading flags.
            var jobVM = _exportJobs.FirstOrDefault(jobvm => string.Equals(jobvm.Model.Id, job.Id));
            if (jobVM != null)
            {
                jobVM.Refresh(job);
                OnPropertyChanged(nameof(Progression));
                OnPropertyChanged(nameof(IsProgressionCompleted));
                OnPropertyChanged(nameof(IsProgressionNotCompleted));
                OnPropertyChanged(nameof(IsProgressionRelevant));
                OnPropertyChanged(nameof(AnyError));
                OnPropertyChanged(nameof(ErrorsCount));

                // Finished counts may have changed, so command availability is re-evaluated.
                DownloadJobsCommand?.ChangeCanExecute();
                AddJobsToGEDCommand?.ChangeCanExecute();
            }

            SetIsLoading(false);
        }

        public async Task LoadDataAsync()
        {
            var exportJobs = await ExportAccessor.GetPipelineExportJobsAsync(Model.Id);

            // Hidden jobs are dropped, and every remaining row loads its own data concurrently.
            _exportJobs = new List<ExportJobViewModel>(exportJobs.Where(ej => ej.IsVisible).Select(job => new ExportJobViewModel(job)));
            var loadTasks = _exportJobs.Select(ej => ej.LoadVMAsync()).ToList();
            await Task.WhenAll(loadTasks);

            OnPropertyChanged(nameof(Progression));

            var affectationsSource = await GetContextAsync();
            if(affectationsSource != null)
            { 
                // The right to add to GED comes from the context's module permissions. If no
                // context is found, the previous value is kept.
                CanUserAddToGed = await PermissionsController.CanEditModuleAsync(affectationsSource, ApplicationModule.GED);
                if (affectationsSource is SiteModel site)
                {
                    ContextName = (await site.GetSiteInfosAsync())?.Name;
                }
                else
                {
                    ContextName = affectationsSource is SiteGroup siteGroup ? siteGroup.Name : string.Empty;
                }
            }
            // Subscribed only after the cache exists, using the shared weak handler.
            _exportJobs.ForEach(job => job.SelectionChanged += _selectionChangedHandler.Handler);

            DownloadJobsCommand?.ChangeCanExecute();
            AddJobsToGEDCommand?.ChangeCanExecute();
        }

        public async Task LoadVMIfNeededAsync()
        {
            if (!_isLoaded)
            {
                await LoadVMAsync().NoSync();
            }
        }

        public void Unload()
        {
            // Detaches the shared handler from the rows currently displayed.
            this.ForEach(job => job.SelectionChanged -= _selectionChangedHandler.Handler);
        }

        /// <summary>
        /// Reports whether this pipeline matches the inbox search. With a search word, forced mode
        /// rebuilds the rows and reports whether any are shown. Otherwise it refreshes the rows if
        /// expanded and reports whether any cached job matches. A blank word collapses the row.
        /// </summary>
        public bool ApplySearch(bool forceUpdateForSearch = false)
        {
            var returnValue = !string.IsNullOrWhiteSpace(_inboxViewModel.InboxDisplayer.SearchingWord);
            if (returnValue)
            {
                if (forceUpdateForSearch)
                {
                    UpdateJobs(true);
                    returnValue = AnyVisibleJobs;
                }
                else
                {
                    RefreshVisibleJobs();
                    returnValue = GetConcernedJobs().Any();
                }
            }
            else
            {
                Close();
            }
            // A match on the pipeline's own name, date or context name also counts, even when no
            // job matches.
            return returnValue || SearchService.ConfirmSearchOnMultiple(new List<string> { Name, Date, ContextName }, _inboxViewModel.InboxDisplayer.SearchingWord);
        }
        #endregion
    }
}
