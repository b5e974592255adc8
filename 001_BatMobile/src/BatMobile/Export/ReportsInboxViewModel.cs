/*
 * Runs the reports inbox page. Loading refreshes the authentication token and fetches export
 * pipelines, then wraps each stored pipeline of six kinds in a pipeline view model and keeps them
 * all in AvailablePipelines. A displayer and a filters service, both given this view model, decide
 * which of them go into Pipelines, the set the page shows. In multi-selection mode the user picks
 * jobs across the shown pipelines and then downloads them or adds them to the GED, with the page
 * title and command availability following the selection. Weak handlers tie pipeline events and
 * job-change notices from the fetch service back to this view model, and UnloadAsync detaches
 * them.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export.Inbox;
using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements.Jobs;
using BatMobile.Site.CompteRendu.Export.Jobs;
using BatMobile.Site.Reserve.Export.Jobs;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Users;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Export
{
    public class ReportsInboxViewModel : PageSkeletonViewModelBase
    {
        private bool _isInMultiSelection;
        private bool _isEmpty;
        private int _filtersCounter;
        /// <summary>
        /// Site value given at construction. It is applied once to the context filter by
        /// InitSiteFilterWithContextAsync and then cleared, so later reloads start without it.
        /// </summary>
        private string _siteInitialContext;
        /// <summary>
        /// Created by InitFiltersDrawer during loading, so OpenFiltersAsync has no drawer to push
        /// before the first load finishes.
        /// </summary>
        private FiltersDrawer _filtersDrawer;
        /// <summary>
        /// The handler objects are kept in fields so UnloadAsync can unsubscribe the same delegates
        /// it subscribed.
        /// </summary>
        private WeakEventHandler<EventArgs> _selectionChangedHandler;
        private WeakEventHandler<JobChangedEventArgs> _jobChangedHandler;
        private WeakEventHandler<EventArgs> _retryExecutedOnPipelineHandler;

        public override string NavigationId
        {
            get => "reports_inbox";
        }

        /// <summary>
        /// AvailablePipelines holds every loaded pipeline. Pipelines holds only the subset
        /// currently shown, and UpdateDisplayedPipelines replaces it.
        /// </summary>
        public ObservableCollectionExtended<ExportPipelineViewModelBase> AvailablePipelines { get; set; }
        public ObservableCollectionExtended<ExportPipelineViewModelBase> Pipelines { get; set; }

        public FiltersViewModel FiltersManager { get; private set; }
        public ReportsInboxFiltersService FiltersService { get; set; }

        public override string Title
        {
            get
            {
                if (IsInMultiSelectionMode)
                {
                    // Counts selected jobs, not pipelines, and only within the shown Pipelines.
                    // For example, 3 selected jobs give the plural text formatted with 3, 1 gives
                    // the singular text and 0 gives the no-selection text.
                    var relevantPipelinesCount = Pipelines.SelectMany(pipe => pipe.GetAvailableJobs()).Count(job => job.IsSelected);

                    return relevantPipelinesCount > 1 ? string.Format(Wording.Skeleton.selectedElements, relevantPipelinesCount) : (relevantPipelinesCount == 1 ? Wording.Skeleton.selectedElement : Wording.Skeleton.noSelectedElement);
                }
                else
                {
                    return Wording.Business.reports;
                }
            }
        }

        public bool IsInMultiSelectionMode
        {
            get => _isInMultiSelection;
            set
            {
                _isInMultiSelection = value;
                OnPropertyChanged(nameof(IsInMultiSelectionMode));
                // The title text depends on the mode, so it is raised together with the mode
                // itself.
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            set
            {
                _isEmpty = value;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public int FiltersCounter
        {
            get
            {
                return _filtersCounter;
            }
            set
            {
                _filtersCounter = value;
                OnPropertyChanged(nameof(FiltersCounter));
            }
        }

        public override string WebVideoUrl
        {
            get => "";
        }

        public ReportsInboxDisplayer InboxDisplayer { get; set; }

        public Command<IReportInboxSelectable> ActivateMultiSelectionModeCommand { get; set; }
        public Command<IReportInboxSelectable> ToggleElementSelectionCommand { get; set; }
        public MutexAsyncCommand AddSelectedJobsToGedCommand { get; set; }
        public MutexAsyncCommand DownloadSelectedJobsCommand { get; set; }
        public MutexAsyncCommand OpenFiltersCommand { get; set; }

        /// <summary>
        /// A null or whitespace siteContext means no filter is preselected.
        /// </summary>
        public ReportsInboxViewModel(string siteContext) : base(true)
        {
            // Initialization.
            _siteInitialContext = siteContext;

            // WeakEvents
            _selectionChangedHandler = new WeakEventHandler<EventArgs>(Pipe_SelectionChanged);
            _jobChangedHandler = new WeakEventHandler<JobChangedEventArgs>(JobChanged);
            _retryExecutedOnPipelineHandler = new WeakEventHandler<EventArgs>(RetryExecutedOnPipeline);

            // ExportPipelinesFetchService
            ExportPipelinesFetchService.Instance.JobChanged += _jobChangedHandler.Handler;

            // Collections.
            AvailablePipelines = new ObservableCollectionExtended<ExportPipelineViewModelBase>();
            Pipelines = new ObservableCollectionExtended<ExportPipelineViewModelBase>();

            // Specialized class.
            InboxDisplayer = new ReportsInboxDisplayer(this);
            FiltersService = new ReportsInboxFiltersService(this);

            OpenFiltersCommand = new MutexAsyncCommand(OpenFiltersAsync);
            ActivateMultiSelectionModeCommand = new Command<IReportInboxSelectable>(ActivateMultiSelectionMode);
            ToggleElementSelectionCommand = new Command<IReportInboxSelectable>(ToggleElementSelection);
            // Enabled only while at least one selected job can be added to the GED and the current
            // user is not a subcontractor. Pipe_SelectionChanged and ResetSelection ask for it to
            // be re-evaluated.
            AddSelectedJobsToGedCommand = new MutexAsyncCommand(AddSelectedJobsToGedAsync, () =>
                Pipelines.SelectMany(pipe => pipe.GetAvailableJobs()).Any(job => job.IsSelected && job.CanUserAddToGed) &&
                !ApplicationServices.Session.CurrentUser.IsSubcontractor());
            DownloadSelectedJobsCommand = new MutexAsyncCommand(DownloadSelectedJobsAsync, () =>
                Pipelines.SelectMany(pipe => pipe.GetAvailableJobs()).Any(job => job.IsSelected));
        }

        private async Task OpenFiltersAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(_filtersDrawer);
        }

        /// <summary>
        /// Reloads the displayed pipelines only when the filters changed. HasChanged is reset
        /// afterwards, so closing the drawer again without edits skips the reload.
        /// </summary>
        private async void FiltersDrawer_OnDrawerClosed(object sender, EventArgs e)
        {
            if (FiltersManager.HasChanged)
            {
                await InboxDisplayer.UpdateDisplayedPipelinesAsync();
                FiltersManager.ResetHasChanged();
                FiltersCounter = FiltersManager.ActiveFiltersCount;
            }
        }

        /// <summary>
        /// The order matters: the manager must be created and loaded before the site context is
        /// applied to one of its filters, and the drawer is built on that finished manager.
        /// </summary>
        protected async Task InitFiltersAsync()
        {
            FiltersManager = new FiltersViewModel();
            FiltersManager.LoadVM(await FiltersService.GetFilterItemsAsync());

            await InitSiteFilterWithContextAsync();

            InitFiltersDrawer();
        }

        protected async Task InitSiteFilterWithContextAsync()
        {
            if (!string.IsNullOrWhiteSpace(_siteInitialContext))
            {
                // This id has to match the filter produced by FiltersService. If no filter
                // matches, the context is dropped silently.
                var siteFilter = FiltersManager.Filters.FirstOrDefault(f => f.FilterId == "ReportsInboxFilter_Pipeline_Context");
                if (siteFilter != null)
                {
                    // The filter's values are loaded first so that the context value can then be
                    // selected among them.
                    await siteFilter.LoadVMAsync();
                    siteFilter.InitFilterWithSelectedValue(_siteInitialContext);
                    FiltersCounter = FiltersManager.ActiveFiltersCount;
                }

                // Set to null to signify that there is no previous 'Site' value anymore.
                _siteInitialContext = null;
            }
        }

        protected void InitFiltersDrawer()
        {
            // Each load builds a new drawer and subscribes to its close event, so a reload
            // replaces the drawer that OpenFiltersAsync pushes.
            _filtersDrawer = new FiltersDrawer(FiltersManager);
            _filtersDrawer.OnDrawerClosed += FiltersDrawer_OnDrawerClosed;
        }

        private async Task DownloadSelectedJobsAsync()
        {
            IsLoading = true;

            await DisplayPopupService.Instance.CloseAllPopupAsync();

            // Gathers the models of the selected jobs in the shown pipelines. Their Length values
            // are summed for the size in the prompt, so two jobs of 1 MB and 3 MB show a count of
            // 2 and the readable form of 4 MB.
            var relevantJobs = Pipelines.SelectMany(pipe => pipe.GetAvailableJobs()).Where(jobVM => jobVM.IsSelected).Select(jobVM => jobVM.Model).ToList();

            if (await ApplicationServices.Messager.MessageAsync(string.Empty, string.Format(Wording.Skeleton.downloadMultipleFilesConfirm, relevantJobs.Count) + " (" + IOHelper.GetReadableFromSize(relevantJobs.Sum(ejvm => ejvm.Length)) + ")", Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                // The download is not awaited, so IsLoading is cleared right after confirmation
                // while the transfer keeps running.
                relevantJobs.DownloadJobsDocumentAsync(); // Fire & Forget
            }

            IsLoading = false;
        }

        private async Task AddSelectedJobsToGedAsync()
        {
            IsLoading = true;

            await DisplayPopupService.Instance.CloseAllPopupAsync();

            // Only selected jobs the user may add are included, so this count can be lower than
            // the number in the title.
            var relevantJobs = Pipelines.SelectMany(pipe => pipe.GetAvailableJobs()).Where(jobVM => jobVM.IsSelected && jobVM.CanUserAddToGed).Select(jobVM => jobVM.Model).ToList();

            if (await ApplicationServices.Messager.MessageAsync(string.Empty, string.Format(Wording.Business.gedImportDocumentsConfirm, relevantJobs.Count) + " ", Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                var handleStatus = await relevantJobs.AddJobsToGedAsync();
                // On a critical error it returns early, but IsLoading is cleared on that path too.
                if (handleStatus == HandleWebServiceStatus.CriticalError)
                {
                    IsLoading = false;
                    return;
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// A retry on any pipeline reruns InitAsync for the whole page rather than only for that
        /// pipeline.
        /// </summary>
        private async void RetryExecutedOnPipeline(object sender, EventArgs e)
        {
            await InitAsync();
        }

        private async void JobChanged(object sender, JobChangedEventArgs args)
        {
            if (args.Job != null)
            {
                // Finds the owning pipeline by matching its Model.Id to the job's AncestorId.
                // Changes for jobs whose pipeline is not loaded are ignored.
                var pipeline = AvailablePipelines.FirstOrDefault(p => string.Equals(p.Model.Id, args.Job.AncestorId));
                if (pipeline != null)
                {
                    await pipeline.RefreshJobAsync(args.Job);
                    FiltersManager.RefreshLoading();
                }
            }
        }

        private void ToggleElementSelection(IReportInboxSelectable selectable)
        {
            // Taps do nothing outside multi-selection mode and on disabled elements.
            if (IsInMultiSelectionMode && selectable.IsEnabled)
            {
                selectable.IsSelected = !selectable.IsSelected;
            }
        }

        private void Pipe_SelectionChanged(object sender, EventArgs e)
        {
            // The title and both command states depend on the current selection, so all three are
            // refreshed on every selection change.
            OnPropertyChanged(nameof(Title));
            DownloadSelectedJobsCommand?.ChangeCanExecute();
            AddSelectedJobsToGedCommand?.ChangeCanExecute();
        }

        private void ActivateMultiSelectionMode(IReportInboxSelectable selectable)
        {
            if (selectable.IsEnabled)
            {
                // Entering the mode clears any earlier selection first. If the mode is already on,
                // the element is simply added to the selection.
                if (!IsInMultiSelectionMode)
                {
                    ResetSelection();
                    IsInMultiSelectionMode = true;
                }
                selectable.IsSelected = true;
            }
        }

        private void ResetSelection()
        {
            // Clears selection on every available pipeline, including ones the filters hide.
            AvailablePipelines.ForEach(pipe => pipe.IsSelected = false);
            AddSelectedJobsToGedCommand?.ChangeCanExecute();
            DownloadSelectedJobsCommand?.ChangeCanExecute();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // Pipelines (fetch from Database or download, or explicit refresh when password has changed)
            var webservicesStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            // Pipelines are fetched only when the token refresh succeeded. A critical error from
            // either step stops loading, while any other status goes on with what the accessors
            // return.
            if (webservicesStatus == HandleWebServiceStatus.Success)
            {
                webservicesStatus = await ReportsInboxHelper.FetchExportPipelinesAsync();
            }
            if (webservicesStatus == HandleWebServiceStatus.CriticalError)
            {
                return;
            }

            // Reserves Pipelines
            var reservesPipelines = (await ExportAccessor.GetAllReservesExportPipelinesAsync()).Where(pipe => pipe.ExportType != Report.Custom).Select(pipe => new ReservesExportPipelineViewModel(pipe, this)).ToList();
            // Opr Pipelines
            var oprPVPipelines = (await ExportAccessor.GetAllOprPVExportPipelinesAsync()).Where(pipe => pipe.ExportType != Report.Custom).Select(pipe => new OprPVExportPipelineViewModel(pipe, this)).ToList();
            // OBVOBEX Pipelines
            var pvsPipelines = (await ExportAccessor.GetAllObvobexPVExportPipelinesAsync()).Where(pipe => pipe.ExportType != Report.Custom).Select(pipe => new ObvobexPVExportPipelineViewModel(pipe, this)).ToList();
            // Site Minutes Pipelines
            var siteMinutesPipelines = (await ExportAccessor.GetAllSiteMinuteExportPipelinesAsync()).Select(pipe => new SiteMinuteExportPipelineViewModel(pipe, this)).ToList();
            // Archive Site Minutes Pipelines
            var archiveSiteMinutesPipelines = (await ExportAccessor.GetAllArchiveSiteMinuteExportPipelinesAsync()).Select(pipe => new ArchiveSiteMinuteExportPipelineViewModel(pipe, this)).ToList();
            // Audit Pipelines
            var auditPipelines = (await ExportAccessor.GetAllAuditExportPipelinesAsync()).Select(pipe => new AuditElementsExportPipelineViewModel(pipe, this)).ToList();

            // Concat is lazy, but every source is already a list, so the enumerations below see
            // the same view model instances.
            var pipelines = reservesPipelines.Concat<ExportPipelineViewModelBase>(oprPVPipelines).Concat(pvsPipelines).Concat(siteMinutesPipelines).Concat(archiveSiteMinutesPipelines).Concat(auditPipelines);

            var pipelinesTasks = pipelines.Select(pipeVM => pipeVM.LoadDataAsync()).ToList();
            // All pipelines load their data concurrently and are published only after every load
            // has finished.
            await Task.WhenAll(pipelinesTasks);

            AvailablePipelines.Clear();
            AvailablePipelines.AddRange(pipelines);

            // Each pipeline reports selection changes and retries back to this page through the
            // shared weak handlers.
            AvailablePipelines.ForEach(pipe => { pipe.SelectionChanged += _selectionChangedHandler.Handler; });
            AvailablePipelines.ForEach(pipe => { pipe.RetryExecuted += _retryExecutedOnPipelineHandler.Handler; });

            // Filters are built after AvailablePipelines is filled, and then the displayer fills
            // Pipelines using them.
            await InitFiltersAsync();
            await InboxDisplayer.UpdateDisplayedPipelinesAsync();
        }

        protected override Task UnloadAsync()
        {
            ExportPipelinesFetchService.Instance.JobChanged -= _jobChangedHandler.Handler;
            AvailablePipelines.ForEach(pipe =>
            {
                // Each pipeline is unloaded and detached from the same handler instances it was
                // given in LoadVMAsync.
                pipe.Unload();
                pipe.SelectionChanged -= _selectionChangedHandler.Handler;
                pipe.RetryExecuted -= _retryExecutedOnPipelineHandler.Handler;
            });

            return base.UnloadAsync();
        }

        /// <summary>
        /// Search is delegated entirely to the displayer.
        /// </summary>
        public override async Task ApplySearch(string searchingWord)
        {
            await InboxDisplayer.UpdateSearchAsync(searchingWord);
        }

        public void UpdateDisplayedPipelines(IEnumerable<ExportPipelineViewModelBase> pipelines)
        {
            Pipelines.Clear();
            Pipelines.AddRange(pipelines);
            // IsEmpty is true when nothing is shown, whether the cause is filtering, searching or
            // no pipelines at all.
            IsEmpty = Pipelines.Count == 0;
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // In multi-selection mode, back leaves the mode, clears the selection and returns
            // false without navigating.
            if (IsInMultiSelectionMode)
            {
                IsInMultiSelectionMode = false;
                ResetSelection();
                return false;
            }

            return await base.NavigateBackAsync();
        }
    }
}
