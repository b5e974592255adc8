/*
 * Base view model for a screen that shows one plan as a PDF and lets the user step through the
 * other plans of the same section. LoadVMAsync fetches the plan stream and loads the working
 * areas, and on the first load it also fetches the section title and the label-sorted list of
 * sibling plans; derived classes draw and clear elements through the abstract members. Switching
 * plans goes through LoadNewPlanAsync: it unloads by cancelling the navigation token and dropping
 * the stream, clears elements, swaps Plan and reruns InitAsync. UnloadAsync resets _isLoaded and
 * _isPDFLoaded but never _plansLoaded, so the sibling list and section title are kept across
 * switches.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan.WorkingAreas;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Wording;
using BatMobile.CouchDB.Exceptions;
using Newtonsoft.Json;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Plan
{
    public abstract class PlanViewModelBase : PageSkeletonViewModelBase
    {
        protected bool _canProfilEdit;
        protected bool _plansLoaded = false;
        protected Stream _planSource;
        protected List<PlanModel> _plans;
        protected ErrorType _lastError;
        protected string _title;
        protected string _sectionTitle;
        protected Rectangle _pdfVisibleBounds;
        protected PdfInfosExporter _pdfInfosExporter;
        protected Point _pointToMoveDocumentTo;
        protected CancellationToken _loadToken;
        protected bool _planError;
        protected bool _connectionDisabled;
        protected bool _isLoaded;
        protected bool _isPDFLoaded;

        public PlanViewModelBase(SiteModel site, PlanModel plan)
            : base(true)
        {
            Site = site;
            Plan = plan;
            _title = plan.Label;
            _plans = new List<PlanModel>();
            // The exporter is read through a lambda each time it is needed, so the helper sees
            // whichever exporter is assigned later rather than the value held at construction.
            PlanTranslationHelper = new PlanTranslationHelper(
                p => PointToMoveDocumentTo = p,
                () => PDFInfosExporter);

            SwitchToElementsCommand = new MutexAsyncCommand(SwitchToElementsAsync);
            // Command predicates are not re-evaluated on their own; LoadVMAsync calls
            // ChangeCanExecute once the plan list is known.
            SwitchToNextPlanCommand = new Command(async () => await SwitchPlan(1), () => CanSwitchToNextPlan);
            SwitchToPreviousPlanCommand = new Command(async () => await SwitchPlan(-1), () => CanSwitchToPreviousPlan);
            DownloadAgainCommand = new Command(async () => await DownloadAgainAsync());

            ScanCodeCommand = new MutexAsyncCommand(ApplicationServices.ScanQRCode);
            OpenLegendCommand = new MutexAsyncCommand(OpenLegendAsync);
            WorkingAreas = new WorkingAreasViewModel();
        }

        protected abstract Task SwitchToElementsAsync();
        protected abstract Task OpenLegendAsync();
        public abstract Task DisplayElementsAsync(CancellationToken token, bool forceReload = false);
        public abstract void ClearElements();

        #region Public Properties

        public virtual bool PlanError
        {
            get
            {
                return _planError;
            }
            set
            {
                _planError = value;
                OnPropertyChanged("PlanError");
                OnPropertyChanged("IsEditionEnabled");
            }
        }

        public virtual bool CanProfilEdit
        {
            get
            {
                return _canProfilEdit;
            }
            set
            {
                _canProfilEdit = value;
                OnPropertyChanged("CanProfilEdit");
                OnPropertyChanged("IsEditionEnabled");
            }
        }

        /// <summary>
        /// Each of the three inputs has a setter (CanProfilEdit, PlanError, IsLoading) that also
        /// raises IsEditionEnabled, which keeps bindings in sync.
        /// </summary>
        public virtual bool IsEditionEnabled => CanProfilEdit && !IsLoading && !PlanError;

        public override bool IsLoading
        {
            get
            {
                return base.IsLoading;
            }
            set
            {
                base.IsLoading = value;
                OnPropertyChanged("IsEditionEnabled");
            }
        }

        public virtual Stream PlanSource
        {
            get
            {
                return _planSource;
            }
            set
            {
                _planSource = value;
                OnPropertyChanged("PlanSource");
            }
        }

        public Point PointToMoveDocumentTo
        {
            get
            {
                return _pointToMoveDocumentTo;
            }
            set
            {
                _pointToMoveDocumentTo = value;
                OnPropertyChanged("PointToMoveDocumentTo");
            }
        }

        public ErrorType LastError
        {
            get
            {
                return _lastError;
            }
            set
            {
                // The old value is captured first so the handler can ignore a repeat of the same
                // error.
                var previousError = _lastError;
                _lastError = value;
                // The task is not awaited. The handler then resets the field to None, so setting
                // the same error again later shows its message again.
                var OnLastErrorChangedTask = OnLastErrorChanged(previousError, _lastError);
            }
        }

        public override string Title
        {
            get
            {
                // For example, a section "Level 1" and a title "Plan A" give "Level 1 - Plan A".
                // With no section title, only the plan title is shown.
                return string.IsNullOrEmpty(_sectionTitle) ? _title : $"{_sectionTitle} - {_title}";
            }

            set
            {
                // Only the plan part changes; the section prefix from _sectionTitle still applies
                // when the title is read.
                _title = value;
                OnPropertyChanged();
            }
        }

        public Rectangle PDFVisibleBounds
        {
            get
            {
                return _pdfVisibleBounds;
            }
            set
            {
                _pdfVisibleBounds = value;
                OnPropertyChanged("PDFVisibleBounds");
            }
        }

        public virtual PdfInfosExporter PDFInfosExporter
        {
            get
            {
                return _pdfInfosExporter;
            }
            set
            {
                _pdfInfosExporter = value;
                OnPropertyChanged("PDFInfosExporter");
            }
        }

        public virtual bool ConnectionDisabled
        {
            get
            {
                return _connectionDisabled;
            }
            set
            {
                _connectionDisabled = value;
                OnPropertyChanged("ConnectionDisabled");
            }
        }

        public PlanModel Plan { get; private set; }

        public SiteModel Site { get; }

        public PlanTranslationHelper PlanTranslationHelper { get; set; }

        public virtual bool CanSwitchToNextPlan => CurrentPlanHas(1);

        public virtual bool CanSwitchToPreviousPlan => CurrentPlanHas(-1);

        public WorkingAreasViewModel WorkingAreas { get; protected set; }

        #endregion

        #region Public Commands

        public MutexAsyncCommand SwitchToElementsCommand { get; set; }
        public Command SwitchToNextPlanCommand { get; set; }
        public Command SwitchToPreviousPlanCommand { get; set; }
        public Command DownloadAgainCommand { get; set; }
        public MutexAsyncCommand ScanCodeCommand { get; set; }
        public MutexAsyncCommand OpenLegendCommand { get; set; }

        #endregion

        #region Private methods

        private bool CurrentPlanHas(int delta)
        {
            // Example: plans [A, B, C] with Plan B. A delta of +1 gives index 2, which is below
            // Count 3, so true; a delta of -1 gives 0, also true. If Plan is not in the list,
            // IndexOf gives -1, so +1 targets the first plan and -1 returns false.
            if (_plans?.Any() ?? false)
            {
                var newIndex = _plans.IndexOf(Plan) + delta;
                return (newIndex >= 0 && _plans.Count > newIndex);
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Protected methods

        protected virtual async Task SwitchPlan(int delta)
        {
            // The bounds are checked again because the command can run before CanExecute is
            // refreshed.
            var index = _plans.IndexOf(Plan) + delta;
            if (index >= 0 && _plans.Count > index)
            {
                await LoadNewPlanAsync(_plans[index]);
            }
        }

        protected virtual async Task LoadNewPlanAsync(PlanModel plan)
        {
            // Unloading first cancels the work still running for the old plan before its stream
            // and elements are discarded.
            await UnloadAsync();
            ClearElements();

            Plan = plan;
            // Plan must be swapped before InitAsync so that the reload fetches the new plan's
            // stream and working areas.
            await InitAsync(null);

            Title = Plan.Label;
        }

        protected virtual async Task DownloadAgainAsync()
        {
            // Clearing the error and offline flags hides their views during the retry; IsLoading
            // also turns editing off until the retry ends.
            IsLoading = true;
            PlanError = false;
            ConnectionDisabled = false;
            try
            {
                PlanSource = await PlanHelper.GetPlanStreamAsync(Plan);
                if (PlanSource != null)
                {
                    // Elements are drawn only when a stream came back; a null result leaves the
                    // screen empty without an error message.
                    await DisplayElementsAsync(_navigationToken.Token);
                }
            }
            catch (ConnectionFailedException)
            {
                // Marking the connection as disabled lets the view show the offline state instead
                // of the generic plan error.
                ConnectionDisabled = true;
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle, Business.planNoConnexion, Wording.Skeleton.ok);
            }
            catch (OperationCanceledException)
            {
                // Nothing to do
            }
            catch (Exception e)
            {
                PlanError = true;
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, Wording.Skeleton.errorResourceRecovery + e.Message, Wording.Skeleton.ok);
            }
            // Every catch falls through to this line, so loading ends after success and after each
            // handled failure, cancellation included.
            IsLoading = false;
        }

        protected override Task UnloadAsync()
        {
            CancelNavigationToken();
            PlanSource = null;
            _isPDFLoaded = false;
            _isLoaded = false;
            ConnectionDisabled = false;

            // All the unload work above is synchronous, so an already-completed task is returned.
            return Task.FromResult(true);
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            // A page that is already loaded skips all fetching, but the commands and the title
            // below are still refreshed.
            if (!_isLoaded)
            {
                _loadToken = ct;
                PlanError = false;
                await WorkingAreas.LoadVMAsync(Plan);

                if (!_isPDFLoaded)
                {
                    try
                    {
                        // Any exception other than a connection failure is swallowed here and
                        // leaves PlanSource null, which the check below reports.
                        PlanSource = await PlanHelper.GetPlanStreamAsync(Plan);
                    }
                    catch (ConnectionFailedException)
                    {
                        ConnectionDisabled = true;
                    }
                    catch (Exception)
                    {
                    }

                    // A connection failure is excluded because the offline state already covers
                    // it. The message task is discarded so that loading carries on without waiting
                    // for the dialog.
                    if (PlanSource == null && !ConnectionDisabled)
                    {
                        PlanError = true;
                        _ = ApplicationServices.Messager.MessageAsync(Business.planLoadErrorTitle, Business.planLoadError, Wording.Skeleton.ok);
                    }
                }

                if (!_plansLoaded)
                {
                    // The section's label becomes the prefix used by Title.
                    var section = await Plan.GetPredecessorAsync();
                    _sectionTitle = section.Label;
                    // Clearing before AddRange keeps the list from holding duplicates.
                    _plans.Clear();
                    _plans.AddRange(await GetPlansAsync(ct));
                }

                _plansLoaded = true;
            }

            // The next and previous buttons depend on the plan list and the current index, so
            // their enabled state is refreshed after every load.
            SwitchToNextPlanCommand.ChangeCanExecute();
            SwitchToPreviousPlanCommand.ChangeCanExecute();
            OnPropertyChanged(nameof(Title));
            _isLoaded = true;
        }

        protected virtual async Task<IEnumerable<PlanModel>> GetPlansAsync(CancellationToken ct)
        {
            // Only PlanModel entries of the section are kept, ordered by label. This order defines
            // what "next" and "previous" mean.
            var section = await Plan.GetPredecessorAsync();
            return (await section.LoadAbstractProjectsAsync(ct))
                        .OfType<PlanModel>().OrderBy(s => s.Label);
        }
        #endregion

        public async Task OnLastErrorChanged(ErrorType previousError, ErrorType lastError)
        {
            // A repeated value shows no message. None, NotLoaded and LoadStreamCanceled are
            // handled silently, while the four PDF failure kinds share one error dialog.
            if (previousError != lastError)
            {
                switch (lastError)
                {
                    case ErrorType.InvalidFile:
                    case ErrorType.UnknownError:
                    case ErrorType.UnsupportedFeatures:
                    case ErrorType.WrongPassword:
                        await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.errorPDF, Wording.Skeleton.ok);
                        break;
                    case ErrorType.None:
                        break;
                    case ErrorType.NotLoaded:
                        break;
                    case ErrorType.LoadStreamCanceled:
                        break;
                }
            }

            // The reset runs in every case, after any dialog has been awaited, so the next
            // assignment is always compared against None.
            _lastError = ErrorType.None;
        }
    }
}
