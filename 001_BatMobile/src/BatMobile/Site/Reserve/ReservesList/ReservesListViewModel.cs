/*
 * View model for a list of reserves on a site, optionally narrowed to one section, adding two
 * selection modes to the inherited list: bulk edition and sending reminders.
 * ToggleSelectionModeCommand closes popups and sets one mode flag; the two flags switch each other
 * off. For the global access service it also recomputes which items may be selected. Each item's
 * ItemSelectionChanged event reaches ReserveSelectionChanged, which refreshes the subtitle, the
 * select-all state and whether ConfirmSelectionCommand can run. That command then runs either the
 * reminder flow or the bulk edition popup, and both leave selection mode on success. LoadVMAsync
 * computes permissions first, then either reuses filters handed over in a ReservesListFilterBridge
 * or builds new ones, and only then loads reserves.
 */
using BatMobile.Database;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Modules;
using BatMobile.SDK;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Models;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList.BulkEdition;
using BatMobile.Site.Reserve.Relance;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Sites;
using MoreLinq;
using Nito.AsyncEx;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class ReservesListViewModel : ReservesListViewModelBase
    {
        /// <summary>
        /// Section the list is restricted to. It only narrows fetching and exporting when its
        /// PredecessorId is non-empty, but any non-null section still supplies the title label.
        /// </summary>
        private readonly PartBaseModel _section;
        /// <summary>
        /// Wraps the plan information command with an asynchronously loaded CanExecute. Stays null
        /// when the two-argument constructor is used alone, so OpenPlanInfosCommand then returns
        /// null.
        /// </summary>
        private readonly AsyncCanExecuteCommandHelper _planInfoCommandHelper;

        private bool _isReminderModeActive;
        private bool _canEdit;
        private bool _isBulkEditionModeActive;
        private bool _canSendReminders;

        /// <summary>
        /// One weak handler instance shared by every item subscription, so the same Handler
        /// delegate is used for += and -= and unsubscribing matches what was subscribed.
        /// </summary>
        private WeakEventHandler<EventArgs> _reserveSelectionChangedHandler;

        protected SiteModel _site;
        /// <summary>
        /// True when no selectable displayed reserve is left unselected, recomputed in
        /// ReserveSelectionChanged. SwitchAll reads it to decide between selecting and clearing,
        /// and SwitchAllIcon reads it to pick a glyph.
        /// </summary>
        protected bool _areAllSelected;

        public ReservesListFilterBridge FilterBridge { get; set; }

        public SiteModel Site => _site;

        public override string Title
        {
            get
            {
                // Title priority is reminder mode, then bulk edition, then the section label, then
                // the site name; the result is null when none is available.
                if (IsReminderModeActive)
                    return Wording.Business.reminderTitle;
                else if (IsBulkEditionModeActive)
                    return Wording.Business.multipleEdition;

                return _section?.Label ?? _site?.SiteInfos?.Name;
            }
        }

        public override string Subtitle
        {
            get
            {
                if (IsSelectionModeActive)
                {
                    // A count of 0 or 1 uses the singular format and anything above 1 the plural
                    // one; for example, 3 selected items use defectsListSelectionSubtitle.
                    return string.Format(_selectedItemsCount > 1 ? Wording.Business.defectsListSelectionSubtitle : Wording.Business.defectsListSelectionSubtitleSingle, _selectedItemsCount);
                }

                return null;
            }
        }

        public override string NavigationId
        {
            // Without a site this yields just "list-".
            get { return "list-" + _site?.Id; }
        }

        public Command OpenPlanInfosCommand
        {
            get
            {
                return _planInfoCommandHelper?.Command;
            }
        }

        public override bool IsReminderModeActive
        {
            get { return _isReminderModeActive; }
            set
            {
                // The equality check stops repeated notifications and also ends the mutual calls
                // between this setter and IsBulkEditionModeActive.
                if (value == _isReminderModeActive) return;

                _isReminderModeActive = value;

                // Turning reminders on turns bulk edition off through its own setter, which raises
                // that mode's notifications before the ones below.
                if (value && IsBulkEditionModeActive) IsBulkEditionModeActive = false;

                OnPropertyChanged(nameof(IsReminderModeActive));
                OnPropertyChanged(nameof(CanConfirmSendReminders));
                // CanExecute of these commands depends on the mode: the alternate view is only
                // available outside selection mode, and select-all only inside it.
                SwitchToAltPageCommand?.ChangeCanExecute();
                ConfirmSelectionCommand?.ChangeCanExecute();
                SwitchAllCommand?.ChangeCanExecute();
                OnPropertyChanged(nameof(IsSelectionModeActive));
                OnPropertyChanged(nameof(ReminderDescription));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        public override bool IsBulkEditionModeActive
        {
            get
            {
                return _isBulkEditionModeActive;
            }

            set
            {
                if (value == _isBulkEditionModeActive) return;

                _isBulkEditionModeActive = value;

                // Mirror of the reminder setter, so at most one selection mode is active at a
                // time.
                if (value && IsReminderModeActive) IsReminderModeActive = false;

                OnPropertyChanged(nameof(IsBulkEditionModeActive));
                OnPropertyChanged(nameof(CanConfirmBulkEdition));
                SwitchToAltPageCommand?.ChangeCanExecute();
                ConfirmSelectionCommand?.ChangeCanExecute();
                SwitchAllCommand?.ChangeCanExecute();
                OnPropertyChanged(nameof(IsSelectionModeActive));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        /// <summary>
        /// Both confirm flags need the inherited selected count above zero in addition to the
        /// matching mode.
        /// </summary>
        public bool CanConfirmBulkEdition => IsBulkEditionModeActive && _selectedItemsCount > 0;

        public bool CanConfirmSendReminders => IsReminderModeActive && _selectedItemsCount > 0;

        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                // Set without an equality check, so every assignment notifies and re-evaluates the
                // toggle command, whose CanExecute reads this value for the Edition mode.
                _canEdit = value;
                OnPropertyChanged(nameof(CanEdit));
                (ToggleSelectionModeCommand as MutexAsyncCommand)?.ChangeCanExecute();
            }
        }

        public bool CanSendReminders
        {
            get
            {
                return _canSendReminders;
            }

            set
            {
                _canSendReminders = value;
                OnPropertyChanged(nameof(CanSendReminders));
                (ToggleSelectionModeCommand as MutexAsyncCommand)?.ChangeCanExecute();
            }
        }

        public string ReminderDescription => IsReminderModeActive ? Wording.Skeleton.cancelReminder : Wording.Business.reminder;

        /// <summary>
        /// Picks one of two glyph codes per platform according to _areAllSelected; it is re-read
        /// whenever ReserveSelectionChanged raises its notification.
        /// </summary>
        public string SwitchAllIcon => Device.RuntimePlatform.Equals(Device.iOS) ? _areAllSelected ? "\uF058" : "\uF111" : _areAllSelected ? "\uF0C8" : "\uF14A";

        public MutexAsyncCommand<SelectionMode> ToggleSelectionModeCommand { get; set; }

        public Command SwitchAllCommand { get; set; }

        public MutexAsyncCommand ConfirmSelectionCommand { get; set; }

        public MutexAsyncCommand ScanCodeCommand { get; set; }

        /// <summary>
        /// Builds the commands that need no site. SwitchToAltPageCommand and the plan information
        /// helper are created only by the site constructor.
        /// </summary>
        public ReservesListViewModel(IReserveAccessService accessService, IListAltViewNavPresenter altNavPresenter) : base(accessService)
        {
            AltNavPresenter = altNavPresenter;
            OnPropertyChanged(nameof(AltNavAvailable));

            ScanCodeCommand = new MutexAsyncCommand(ApplicationServices.ScanQRCode);
            // CanExecute maps the requested mode to the matching permission through
            // CanTurnOnSelectionMode.
            ToggleSelectionModeCommand = new MutexAsyncCommand<SelectionMode>(async mode => await TurnOnSelectionMode(mode), mode => CanTurnOnSelectionMode(mode));
            SwitchAllCommand = new Command(SwitchAll, () => IsSelectionModeActive);
            // Confirmation is enabled only while a mode is active and something is selected, per
            // CanConfirmSelection.
            ConfirmSelectionCommand = new MutexAsyncCommand(ConfirmSelectionAsync, CanConfirmSelection);

            _reserveSelectionChangedHandler = new WeakEventHandler<EventArgs>(ReserveSelectionChanged);
        }

        /// <summary>
        /// Chains to the base constructor for commands, then stores the site context and the bridge
        /// that LoadVMAsync later reads.
        /// </summary>
        public ReservesListViewModel(IReserveAccessService accessService, SiteModel site, PartBaseModel section, IListAltViewNavPresenter altNavPresenter, ReservesListFilterBridge bridge) : this(accessService, altNavPresenter)
        {
            _site = site;
            _section = section;
            FilterBridge = bridge;

            // Switching to the alternate view is disabled while selecting, so a selection cannot
            // be carried across views.
            SwitchToAltPageCommand = new Command(SwitchToAltView, () => (!IsSelectionModeActive));

            // Enabled only when the OBVOBEX module is enabled and the section's exact runtime type is
            // PlanModel. Subclasses do not qualify.
            _planInfoCommandHelper = new AsyncCanExecuteCommandHelper(new Action(async () =>
            {
                if (_section is PlanModel plan)
                {
                    // IsLoading brackets the navigation so the list shows progress until it
                    // completes.
                    IsLoading = true;
                    await PlanHelper.NavigateToPlanInformationsAsync(plan, _reserveAccessService);
                    IsLoading = false;
                }
            }), async () => await ApplicationModuleExtensions.IsEnabledAsync(ApplicationModule.OBVOBEX, _site, null) && _section != null && _section.GetType() == typeof(PlanModel), false);
        }

        /// <summary>
        /// Site-wide variant: a null section makes reserves and exports cover the whole site.
        /// </summary>
        public ReservesListViewModel(IReserveAccessService accessService, SiteModel site, IListAltViewNavPresenter altNavPresenter, ReservesListFilterBridge bridge) : this(accessService, site, null, altNavPresenter, bridge)
        {
        }

        #region Methods

        /// <summary>
        /// Reminder mode is checked first; otherwise only an active bulk edition with a selection
        /// enables confirmation, and no active mode gives false.
        /// </summary>
        private bool CanConfirmSelection()
        {
            if (IsReminderModeActive) return CanConfirmSendReminders;
            else if (CanConfirmBulkEdition) return CanConfirmBulkEdition;
            return false;
        }

        /// <summary>
        /// Uses the same order of checks as CanConfirmSelection, so the action that runs matches
        /// the one that enabled the button.
        /// </summary>
        private async Task ConfirmSelectionAsync()
        {
            if (IsReminderModeActive)
            {
                await SendMultipleReminderAsync();
            }
            else if (CanConfirmBulkEdition)
            {
                await ConfirmBulkEditionAsync();
            }
        }

        /// <summary>
        /// Edition needs CanEdit; every other mode value, Relance included, needs CanSendReminders.
        /// </summary>
        private bool CanTurnOnSelectionMode(SelectionMode mode)
        {
            switch (mode)
            {
                case SelectionMode.Edition:
                    return CanEdit;
                default:
                    return CanSendReminders;
            }
        }

        private void SwitchAll()
        {
            // Only selectable displayed reserves are flipped, using a snapshot. If all were
            // selected they are all cleared, otherwise all are selected: with 3 selectable and 2
            // selected, the third gets selected too.
            foreach (var reserve in DisplayedReserves.Where(r => r.CanBeSelected).ToList())
            {
                reserve.SetSelectedForAction(!_areAllSelected, false);
            }

            // One manual notification after the batch recomputes _areAllSelected, the subtitle and
            // the confirm state; the item calls above pass false as their second argument.
            ReserveSelectionChanged(null, null);
        }

        private async Task ConfirmBulkEditionAsync()
        {
            IsLoading = true;
            // Snapshot of the selection taken before the popup; the same list is later removed or
            // refreshed, whatever the popup changes.
            var selectedDefects = DisplayedReserves.Where(r => r.SelectedForAction).ToList();
            ReservesBulkEditionPopupViewModel vm;

            // Subcontractors get the ST popup variant, which is built without the access service.
            if (ApplicationServices.Session.CurrentUser.IsSubcontractor())
            {
                vm = new ReservesBulkEditionSTPopupViewModel(selectedDefects);
            }
            else
            {
                vm = new ReservesBulkEditionPopupViewModel(selectedDefects, _reserveAccessService);
            }

            await vm.LoadVMAsync(_site);
            // Loading is cleared before BulkEditAsync, which runs the popup interaction.
            IsLoading = false;

            var (isSuccess, returnedType) = await vm.BulkEditAsync();

            if (isSuccess)
            {
                // When the popup reports "ModuleListId", the edited reserves leave both
                // collections instead of being refreshed, and for OPR reserves a Modified action
                // with the plan id is appended to the app's returned data history.
                if (string.Equals(returnedType, "ModuleListId"))
                {
                    foreach (var reserveVM in selectedDefects)
                    {
                        AllReservesAvailable.Remove(reserveVM);
                        DisplayedReserves.Remove(reserveVM);
                        if (reserveVM.Model is ReserveOprModel oprModel)
                        {
                            ReserveActionParameter rAct = new ReserveActionParameter(new List<ReserveActionItem>() { new ReserveActionItem(reserveVM.Model, oprModel.IdPlan, DocumentAction.Modified) });
                            AppViewModel.Instance.ReturnedDataHistory.Add(rAct);
                        }
                    }
                }
                else
                {
                    foreach (var reserveVM in selectedDefects)
                    {
                        reserveVM.Refresh();
                    }
                }

                // After the changes the filtered list is rebuilt, then the items of already loaded
                // filters are refreshed because the edited values may change their options, and
                // selection mode is left last.
                await RefreshReservesWithFiltersAsync();

                foreach (FilterViewModelBase filter in FiltersVM.Filters.Where(f => f.IsLoaded).ToList())
                {
                    await filter.RefreshFilterItems();
                }

                QuitSelectionMode();
            }
        }

        /// <summary>
        /// Popups are closed before the mode flag is set, and selectability is computed after it.
        /// </summary>
        private async Task TurnOnSelectionMode(SelectionMode selectionMode)
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();

            // A mode value other than Edition or Relance sets no flag.
            switch (selectionMode)
            {
                case SelectionMode.Edition:
                    IsBulkEditionModeActive = true;
                    break;
                case SelectionMode.Relance:
                    IsReminderModeActive = true;
                    break;
            }

            // Only with the global access service is CanBeSelected recomputed for the chosen mode.
            // It covers every available reserve, including hidden ones, and the checks run
            // concurrently.
            if (_reserveAccessService is GlobalReserveAccessService)
            {
                List<Task> computeTasks = new List<Task>();

                foreach (var reserveVM in AllReservesAvailable)
                {
                    computeTasks.Add(reserveVM.ComputeCanBeSelectedAsync(selectionMode));
                }

                // Waits until every check has finished, so selection only starts once
                // selectability is known.
                await Nito.AsyncEx.TaskExtensions.WhenAll(computeTasks);
            }

        }

        /// <summary>
        /// Clears every available reserve, not just the displayed ones, then raises a single
        /// selection notification.
        /// </summary>
        private void ResetSelections()
        {
            foreach (var reserveVM in AllReservesAvailable) reserveVM.SetSelectedForAction(false, false);
            ReserveSelectionChanged(null, null);
        }

        private void SwitchToAltView()
        {
            // The bridge carries the displayed reserves, sort, filters, filter service and
            // confirmed search word to the other view, whose LoadVMAsync restores them.
            ReservesListFilterBridge fBridge = new ReservesListFilterBridge(DisplayedReserves, SortSearchViewModel, FiltersVM, ReservesFiltersService, SearchViewModel.ConfirmedSearchWord);
            // With no presenter, or when its command refuses the bridge, nothing happens.
            if (AltNavPresenter?.SwitchToAltViewCommand.CanExecute(fBridge) ?? false)
            {
                AltNavPresenter.SwitchToAltViewCommand.Execute(fBridge);
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gives false when the service is not a ReserveAccessServiceBase or there is no site;
        /// otherwise it checks modify rights on the service's own module.
        /// </summary>
        protected virtual async Task<bool> ComputeCanEditAsync()
        {
            if (_reserveAccessService is ReserveAccessServiceBase baseService && _site != null)
            {
                return await PermissionsController.CanModifyReserveAsync(_site, baseService.ReserveModule.GetModule(), _reserveAccessService.ModuleContext);
            }
            return false;
        }

        /// <summary>
        /// Keeps item selection subscriptions in step with the displayed collection after the base
        /// class handles the change.
        /// </summary>
        protected override void DisplayedReserves_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.DisplayedReserves_CollectionChanged(sender, e);

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    // Removed items are unsubscribed so they no longer affect the selection state.
                    foreach (ReserveItemViewModel reserveVM in e.OldItems.OfType<ReserveItemViewModel>().ToList())
                    {
                        reserveVM.ItemSelectionChanged -= _reserveSelectionChangedHandler.Handler;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no OldItems, so every available reserve is unsubscribed.
                    foreach (ReserveItemViewModel reserveVM in AllReservesAvailable)
                    {
                        reserveVM.ItemSelectionChanged -= _reserveSelectionChangedHandler.Handler;
                    }
                    break;
                case NotifyCollectionChangedAction.Add:
                    // On Add, available reserves that are not displayed are deselected, so items
                    // hidden by filtering never stay selected; the newly displayed items are then
                    // subscribed.
                    foreach (ReserveItemViewModel reserveVM in AllReservesAvailable.Where(r => !DisplayedReserves.Contains(r)).ToList())
                    {
                        reserveVM.SetSelectedForAction(false, false);
                    }

                    foreach (ReserveItemViewModel reserveVM in e.NewItems.OfType<ReserveItemViewModel>().ToList())
                    {
                        reserveVM.ItemSelectionChanged += _reserveSelectionChangedHandler.Handler;
                    }

                    break;
            }

            // Recomputes the selection state after any change, including actions handled by no
            // case above.
            ReserveSelectionChanged(null, null);
        }

        protected override void ReserveSelectionChanged(object sender, EventArgs e)
        {
            base.ReserveSelectionChanged(sender, e);
            OnPropertyChanged(nameof(Subtitle));
            OnPropertyChanged(nameof(CanConfirmBulkEdition));
            ConfirmSelectionCommand?.ChangeCanExecute();

            // Any on an empty list is false, so with no selectable reserve _areAllSelected becomes
            // true; with two selectable and one unselected it is false.
            _areAllSelected = !DisplayedReserves.Where(r => r.CanBeSelected).ToList().Any(r => !r.SelectedForAction);

            OnPropertyChanged(nameof(SwitchAllIcon));
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            await base.LoadVMAsync(initData, ct);

            // Permissions are computed before the filters and reserves load, so the toggle command
            // has the right state from the start.
            CanEdit = await ComputeCanEditAsync();
            CanSendReminders = await ComputeCanSendReminderAsync();
            await ColumnsTemplate.LoadAsync();

            // Filters from the bridge are reused only when it has a sort-search view model and was
            // filtering or sorting; otherwise fresh filters are built.
            if (FilterBridge != null && FilterBridge.SortSearchViewModel != null && (FilterBridge.IsFiltering || FilterBridge.IsSorting))
            {
                FiltersVM = FilterBridge.FiltersVM;
                InitFiltersDrawer();
            }
            else
            {
                await InitFiltersAsync();
            }

            // Null when the site constructor was not used, in which case the plan command stays
            // unavailable.
            if (_planInfoCommandHelper != null)
            {
                await _planInfoCommandHelper.LoadCanExecute();
            }

            // The saved column layout is loaded and the columns refreshed before the sort state
            // from the bridge is copied onto them.
            _serializedColumnsTemplate = await LazySerialization.GetOrCreateAsync<SerializedListColumns>(SerializedListColumns.ID);
            await RefreshColumnsAsync();

            if (FilterBridge != null && FilterBridge.SortSearchViewModel != null && FilterBridge.IsSorting)
            {
                // First expects the bridge to hold a sorted column and the template to hold a
                // column with the same ColumnID; otherwise it throws InvalidOperationException.
                ReservesListColumnViewModel sortedColumn = FilterBridge.SortSearchViewModel.GetAllColumns().First(c => c.IsSorted);
                ReservesListColumnViewModel currentColumn = ColumnsTemplate.GetAllColumns().First(c => c.ColumnID == sortedColumn.ColumnID);
                currentColumn.IsSorted = true;
                currentColumn.SortState = sortedColumn.SortState;
            }

            await RefreshReservesWithFiltersAsync();

            // The carried search word is applied only after the reserves have been loaded and
            // filtered.
            if (!string.IsNullOrEmpty(FilterBridge?.SearchValue))
            {
                SearchViewModel.InitSearchWord(FilterBridge.SearchValue);
                await ApplySearch(SearchViewModel.ConfirmedSearchWord);
            }
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default(CancellationToken))
        {
            // Only a ReserveActionParameter triggers a refresh; the first matching action
            // refreshes once and ends the loop.
            ReserveActionParameter param = returnedData as ReserveActionParameter;
            if (param != null)
            {
                foreach (var item in param.DocumentActions)
                {
                    if (item.Action.HasFlag(DocumentAction.Added)
                        || item.Action.HasFlag(DocumentAction.Modified)
                        || item.Action.HasFlag(DocumentAction.Deleted)
                        || item.Action.HasFlag(DocumentAction.AddNext)
                        || item.Action.HasFlag(DocumentAction.Added)
                        || item.Action.HasFlag(DocumentAction.RefreshNext))
                    {
                        RefreshFiltersReserves();
                        break;
                    }
                }
            }

            // The base class handles the returned data after the filtered reserves have been
            // refreshed.
            await base.ReverseLoadVMAsync(returnedData, ct);
        }

        #region Commandes

        public async Task SendMultipleReminderAsync()
        {
            IsLoading = true;

            // Takes the models of the selected displayed reserves; with none selected, only
            // IsLoading is toggled.
            List<ReserveModelBase> reserves = DisplayedReserves.Where(r => r.SelectedForAction).Select(r => r.Model).ToList();
            if (reserves.Any())
            {
                Dictionary<string, List<ReserveModelBase>> entreprisesGroups = new Dictionary<string, List<ReserveModelBase>>();
                foreach (ReserveModelBase reserve in reserves)
                {
                    // The group name comes from the lazily loaded company, then the reserve's own
                    // EntrepriseName, then an empty string, so reserves without any company share
                    // the "" group.
                    EntrepriseModel entreprise = await LazySerialization.GetAsync<EntrepriseModel>(reserve.EntrepriseId, null);
                    string entrepriseName = entreprise?.Nom ?? (!string.IsNullOrEmpty(reserve.EntrepriseName) ? reserve.EntrepriseName : string.Empty);
                    if (!entreprisesGroups.ContainsKey(entrepriseName))
                    {
                        entreprisesGroups.Add(entrepriseName, new List<ReserveModelBase>());
                    }
                    entreprisesGroups[entrepriseName].Add(reserve);
                }

                bool relanceSuccessed = true;
                // Several companies open the multiple-reminder popup, and relanceSuccessed stays
                // true, so the mode is left as soon as the popup is pushed. A single company sends
                // mail directly with reserves ordered by Number, and the mode is kept if sending
                // fails.
                if (entreprisesGroups.Keys.Count > 1)
                {
                    RelanceMultipleViewModel relanceMultipleVM = new RelanceMultipleViewModel(entreprisesGroups);
                    await relanceMultipleVM.LoadAsync();
                    RelanceMultiplePopup relancePopup = new RelanceMultiplePopup(relanceMultipleVM);
                    await DisplayPopupService.Instance.PushPopupAsync(relancePopup);
                }
                else
                {
                    ReserveRelanceService relanceService = new ReserveRelanceService(entreprisesGroups.First().Value.OrderBy(r => r.Number));
                    relanceSuccessed = await relanceService.SendRelanceMailAsync();
                }

                if (relanceSuccessed)
                {
                    // With the flag already off, QuitSelectionMode finds no active mode and only
                    // clears the selections.
                    IsReminderModeActive = false;
                    QuitSelectionMode();
                }

                // Tracked for every non-empty selection, whether the reminder succeeded or not.
                SegmentAnalyticsService.TrackDefectReminder(false, relanceSuccessed);
            }

            IsLoading = false;
        }

        public override ExportContextBase GetExportContext(Report report)
        {
            // The two reserve reports get a context that also takes the current filters and sort
            // column; any other report gets a plain context. In both, the section is passed only
            // when its PredecessorId is non-empty, the same rule GetReservesAsync uses.
            if (report.In(Report.RapportReserves, Report.FicheReserve))
            {
                return new FilteredExportContext(_reserveAccessService as ReserveAccessServiceBase, Site, _section != null && !string.IsNullOrEmpty(_section.PredecessorId) ? _section : null, GetFilters, GetSortedColumnId, CanExportReservesReport);
            }

            return new ReservesExportContext(_reserveAccessService as ReserveAccessServiceBase, Site, _section != null && !string.IsNullOrEmpty(_section.PredecessorId) ? _section : null, CanExportReservesReport);
        }

        public override async Task<IEnumerable<ReserveItemViewModel>> GetReservesAsync(CancellationToken ct = default(CancellationToken))
        {
            // Each model is turned into an item view model by accepting a
            // ReserveItemViewModelResolver; without an access service the list is empty.
            if (_reserveAccessService != null)
            {
                if (_section != null && !string.IsNullOrEmpty(_section.PredecessorId))
                {
                    return (await _reserveAccessService.GetReservesAsync(_site, _section, ct)).Select(r => r.Accept(new ReserveItemViewModelResolver(_reserveAccessService))).ToList();
                }
                return (await _reserveAccessService.GetReservesAsync(_site, ct)).Select(r => r.Accept(new ReserveItemViewModelResolver(_reserveAccessService))).ToList();
            }

            return new List<ReserveItemViewModel>();
        }

        public override Task<bool> NavigateBackAsync()
        {
            // In selection mode, back only leaves the mode and returns false.
            if (IsSelectionModeActive)
            {
                QuitSelectionMode();
                return Task.FromResult(false);
            }
            // Looks at the page just below the current one; when it is the sites page and a site
            // is known, it returns with a SiteNavigationParameter for that site.
            IReadOnlyList<Page> pages = AppViewModel.Instance.Nav.Navigation.NavigationStack;
            if (pages.ElementAt(pages.IndexOf(AppViewModel.Instance.Nav.CurrentPage) - 1) is SitesPage && _site != null)
            {
                return NavigateBackWithDataAsync(new SiteNavigationParameter(_site.Id));
            }
            return base.NavigateBackAsync();
        }

        protected void QuitSelectionMode()
        {
            // Only one mode can be active, so at most one flag is turned off before all selections
            // are reset.
            if (IsBulkEditionModeActive)
            {
                IsBulkEditionModeActive = false;
            }
            else if (IsReminderModeActive)
            {
                IsReminderModeActive = false;
            }
            ResetSelections();
        }

        /// <summary>
        /// The first matching case wins. The global service allows reminders with modify rights on
        /// any of OPR, OBVOBEX or GDC, subcontractors never can, and other base services need rights on
        /// their own module.
        /// </summary>
        protected virtual async Task<bool> ComputeCanSendReminderAsync()
        {
            switch (_reserveAccessService)
            {
                case GlobalReserveAccessService _:
                    return await PermissionsController.CanModifyReserveAsync(_site, ApplicationModule.OPR, _reserveAccessService.ModuleContext)
                        || await PermissionsController.CanModifyReserveAsync(_site, ApplicationModule.OBVOBEX, _reserveAccessService.ModuleContext)
                        || await PermissionsController.CanModifyReserveAsync(_site, ApplicationModule.GDC, _reserveAccessService.ModuleContext);
                case SubcontractorReserveAccessService _:
                    return false;
                case ReserveAccessServiceBase baseService:
                    return await PermissionsController.CanModifyReserveAsync(_site, baseService.ReserveModule.GetModule(), _reserveAccessService.ModuleContext);
                default:
                    return false;
            }
        }
        #endregion

        #endregion
    }
}
