/*
 * Drives a page that shows the elements of one minute subsection, either as an editable tree list
 * or as a planning Gantt view, together with selection mode, clipboard and trash panels, and note
 * import. The constructor creates the root tree, the Gantt view model and the commands. Each
 * command's CanExecute depends on selection mode, edit rights and visualization mode, so the
 * setters for those three values re-query the commands. LoadVMAsync loads the minute data and a
 * structure helper for the current subsection, then loads either the Gantt or the derived class's
 * list items. Back navigation closes one transient state per call before leaving, and UnloadAsync
 * removes the subscriptions made by the constructor and the loaded elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.SDK.Controls.Calendar;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.Gantt;
using BatMobile.Site.CompteRendu.Views.Gantt.Legend;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.NoteImport;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using Nito.AsyncEx;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.Gantt;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public abstract class MinuteTreeViewModelBase : PageSkeletonViewModelBase
    {
        /// <summary>
        /// Because this lock is static, one lock is shared by every instance of every derived view
        /// model, not one per page.
        /// </summary>
        protected static readonly AsyncLock _mutex = new AsyncLock();

        private bool _showImportTypeSelectionPopup;
        /// <summary>
        /// Holds the pickForInsertion argument of the last PickNoteAsync call, so later handling
        /// can tell an import meant for insertion from one started by the toolbar command.
        /// </summary>
        private bool _isNoteImportedForInsertion;
        private MinuteTreeVisualizationMode _visualizationMode;
        /// <summary>
        /// Becomes true only after a fake subsection has been replaced by a real one, and
        /// NavigateBackAsync reads it to choose its return parameter.
        /// </summary>
        private bool _hasBeenInitializedInTheCurrentEdition = false;

        protected WeakEventHandler<NotifyCollectionChangedEventArgs> _rootNodeCollectionChangedHandler;
        protected WeakEventHandler<NotifyCollectionChangedEventArgs> _treeCollectionChangedAfterInitHandler;
        protected WeakEventHandler<TreeViewInsertionEventArgs> _requestInsertionHandler;
        /// <summary>
        /// Stays null until LoadVMAsync builds it for the current subsection, so
        /// RemoveElementStructureAndChildren and the save in InitializeRolesNotesSubSectionAsync
        /// depend on a prior load.
        /// </summary>
        protected MinuteStructureHelper _structureHelper;
        protected bool _isLoaded = false;
        protected bool _isInSelectionMode = false;
        protected MinuteSubSectionWithElements _subSection;
        protected MinuteMultiSection _section;
        protected SiteMinuteInfos _minuteInfos;
        protected SiteMinute _siteMinute;
        protected SiteMinutePreferences _preferences;
        protected bool _canProfileEdit = false;
        protected NoteWebViewDto _importedNote;
        protected (ITree tree, int index) _importInsertionData;

        public MinuteGanttViewModel GanttVM { get; set; }

        public MinuteElementsClipboardViewModel ClipboardVM { get; set; }

        public MinuteElementsTrashViewModel TrashVM { get; set; }

        public override string NavigationId => "MINUTE_TREE_ELEMENTS";

        public Tree<MinuteElementViewModelBase> RootNode { get; set; }

        public bool DisableTitle
        {
            // The title is disabled only on Android, and only while selection mode is off.
            get => !IsInSelectionMode && Device.RuntimePlatform == Device.Android;
        }

        public virtual bool CanSwitchInPlanningMode => true;

        public MinuteTreeVisualizationMode VisualizationMode
        {
            // When a derived class returns false from CanSwitchInPlanningMode, the getter reports
            // List whatever was stored, including a stored Planning preference.
            get => CanSwitchInPlanningMode ? _visualizationMode : MinuteTreeVisualizationMode.List;

            set
            {
                _visualizationMode = value;

                OnPropertyChanged();
                // The null-conditional calls are needed because the constructor sets
                // VisualizationMode before any command exists.
                SwitchClipboardVisibilityCommand?.ChangeCanExecute();
                SwitchTrashVisibilityCommand?.ChangeCanExecute();

                OpenSelectionModeCommand?.ChangeCanExecute();
                PickNoteCommand?.ChangeCanExecute();
                GoToPlanningDateCommand?.ChangeCanExecute();
                ShowLegendCommand?.ChangeCanExecute();
            }
        }

        public bool IsInSelectionMode
        {
            get => _isInSelectionMode;
            set
            {
                _isInSelectionMode = value;
                OnPropertyChanged();
                // These calls are not null-guarded, so this setter must not run before the
                // constructor has created the commands.
                OpenSelectionModeCommand.ChangeCanExecute();
                DeleteSelectionCommand.ChangeCanExecute();
                SwitchClipboardVisibilityCommand.ChangeCanExecute();
                SwitchTrashVisibilityCommand.ChangeCanExecute();
                PickNoteCommand.ChangeCanExecute();
                SwitchSectionModeCommand?.ChangeCanExecute();

                // Any change of selection mode, entering or leaving, hides the clipboard and trash
                // panels.
                if (ClipboardVM != null)
                {
                    ClipboardVM.Show = false;
                }

                if (TrashVM != null)
                {
                    TrashVM.Show = false;
                }

                OnPropertyChanged(nameof(ShowEmpytMessage));
                OnPropertyChanged(nameof(ShowButtonsBar));
                OnPropertyChanged(nameof(CanDrag));
                OnPropertyChanged(nameof(DisableTitle));

                // On leaving selection mode, IsSelected is cleared on every node returned by
                // GetChildren(false), so no stale selection remains for the next time the mode
                // opens.
                if (value == false)
                {
                    foreach (var node in RootNode.GetChildren(false).OfType<INode<MinuteElementViewModelBase>>())
                    {
                        node.Data.IsSelected = false;
                    }
                }
            }
        }

        public bool CanProfileEdit
        {
            get => _canProfileEdit;
            set
            {
                // Like IsInSelectionMode, this setter calls ChangeCanExecute without null checks,
                // which is why the constructor assigns it only after creating the commands.
                _canProfileEdit = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowButtonsBar));
                OnPropertyChanged(nameof(CanDrag));
                OpenSelectionModeCommand.ChangeCanExecute();
                SwitchClipboardVisibilityCommand.ChangeCanExecute();
                SwitchTrashVisibilityCommand.ChangeCanExecute();
                PickNoteCommand.ChangeCanExecute();
            }
        }

        public bool CanDrag
        {
            get => CanProfileEdit && !IsInSelectionMode;
        }

        public bool IsTreeEmpty
        {
            // Gives true when RootNode is null as well as when it has no children, because a null
            // result from ?. is not equal to true.
            get => RootNode?.Any() != true;
        }

        public bool ShowEmpytMessage
        {
            get => IsTreeEmpty && !IsInSelectionMode;
        }

        public bool ShowButtonsBar
        {
            get => !IsTreeEmpty && !IsInSelectionMode && CanProfileEdit;
        }

        public bool ShowImportTypeSelectionPopup
        {
            get => _showImportTypeSelectionPopup;
            set
            {
                _showImportTypeSelectionPopup = value;
                OnPropertyChanged();
                // Closing the popup also discards the pending imported note, so any code that
                // hides the popup drops an unfinished import.
                if (!value)
                {
                    _importedNote = null;
                }
            }
        }

        public bool IsNoteImportedForInsertion
        {
            get => _isNoteImportedForInsertion;
            set
            {
                _isNoteImportedForInsertion = value;
                OnPropertyChanged();
            }
        }

        public bool IsSubSectionFake => _subSection is MinuteFakeSubSectionWithElements;

        public MutexAsyncCommand<MinuteElementViewModelBase> OpenSelectionModeCommand { get; set; }

        public MutexAsyncCommand DeleteSelectionCommand { get; set; }

        public Command ExpandAllCommand { get; set; }

        public Command CollapseAllCommand { get; set; }

        public Command SwitchClipboardVisibilityCommand { get; set; }

        public Command SwitchTrashVisibilityCommand { get; set; }

        public MutexAsyncCommand GoToPlanningDateCommand { get; set; }

        public MutexAsyncCommand ShowLegendCommand { get; private set; }

        public MutexAsyncCommand SwitchSectionModeCommand { get; set; }

        public MutexAsyncCommand PickNoteCommand { get; set; }

        public MutexAsyncCommand InitializeSubSectionCommand { get; set; }

        // TreeView Events:
        public event EventHandler ItemAddedAtRootEnd;

        /// <summary>
        /// Step order matters here: VisualizationMode is assigned while the commands are still
        /// null, which its setter tolerates, and CanProfileEdit is assigned only after the commands
        /// exist. DragStarted is a static event on DraggableView and is unsubscribed again in
        /// UnloadAsync.
        /// </summary>
        public MinuteTreeViewModelBase(MinuteSubSectionWithElements subSection, MinuteMultiSection section, SiteMinuteViewModel minuteVM)
            : base()
        {
            _rootNodeCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(RootNode_CollectionChanged);
            _treeCollectionChangedAfterInitHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Tree_CollectionChanged);
            _requestInsertionHandler = new WeakEventHandler<TreeViewInsertionEventArgs>(OnRequestInsertion);

            Title = minuteVM.Name;
            _siteMinute = minuteVM.SiteMinute;
            _subSection = subSection;
            _section = section;
            RootNode = new Tree<MinuteElementViewModelBase>();
            RootNode.CollectionChanged += _rootNodeCollectionChangedHandler.Handler;
            GanttVM = new MinuteSubSectionGanttViewModel(_siteMinute, _section, _subSection);

            VisualizationMode = UserSettings.PreferredMinuteVisualizationMode;

            // Can execute only while the subsection is a fake placeholder.
            InitializeSubSectionCommand = new MutexAsyncCommand(InitializeRolesNotesSubSectionAsync, canExecute: () => IsSubSectionFake);

            // Opening selection mode, the clipboard, the trash and note picking share one rule:
            // not already selecting, the profile may edit, and the view is in List mode.
            OpenSelectionModeCommand = new MutexAsyncCommand<MinuteElementViewModelBase>(OpenSelectionModeAsync, canExecute: (node) => !IsInSelectionMode && CanProfileEdit && VisualizationMode == MinuteTreeVisualizationMode.List);

            DeleteSelectionCommand = new MutexAsyncCommand(DeleteSelectionAsync, canExecute: () => IsInSelectionMode);

            ExpandAllCommand = new Command(() => SetExpandAll(true));

            CollapseAllCommand = new Command(() => SetExpandAll(false));

            SwitchClipboardVisibilityCommand = new Command(SwitchClipboardVisibility, canExecute: () => !IsInSelectionMode && CanProfileEdit && VisualizationMode == MinuteTreeVisualizationMode.List);

            SwitchTrashVisibilityCommand = new Command(SwitchTrashVisibility, canExecute: () => !IsInSelectionMode && CanProfileEdit && VisualizationMode == MinuteTreeVisualizationMode.List);

            PickNoteCommand = new MutexAsyncCommand(async () => await PickNoteAsync(), canExecute: () => !IsInSelectionMode && CanProfileEdit && VisualizationMode == MinuteTreeVisualizationMode.List);

            // The date and legend commands only make sense for the Gantt, so they can execute only
            // in Planning mode.
            GoToPlanningDateCommand = new MutexAsyncCommand(GoToPlanningDateAsync, canExecute: () => VisualizationMode == MinuteTreeVisualizationMode.Planning);

            ShowLegendCommand = new MutexAsyncCommand(ShowLegendAsync, canExecute: () => VisualizationMode == MinuteTreeVisualizationMode.Planning);

            SwitchSectionModeCommand = new MutexAsyncCommand(SwitchSectionModeAsync, canExecute: () => !IsInSelectionMode);

            CanProfileEdit = minuteVM.CanProfileEdit;

            DraggableView.DragStarted += OnDraggableViewDragStarted;
        }

        /// <summary>
        /// A real subsection is created only when the current one is fake and the section is
        /// RolesNotes or LotsNotes. If the helper returns null, nothing changes apart from the
        /// loading flag.
        /// </summary>
        private async Task InitializeRolesNotesSubSectionAsync()
        {
            IsLoading = true;

            MinuteSubSectionWithElements newSubSection = null;

            // New subsections are created instead of fake subsections.
            if (_subSection is MinuteFakeSubSectionWithElements fakeSubSection &&
                (_section is RolesNotes || _section is LotsNotes))
            {
                newSubSection = await MinuteSubSectionHelper.InitializeNewSubSectionAsync(_siteMinute, _section, fakeSubSection);
            }

            if (newSubSection != null)
            {
                _subSection = newSubSection;

                if (GanttVM is MinuteSubSectionGanttViewModel subSectionGanttVM)
                {
                    // The Gantt view model holds its own reference to the subsection, so it is
                    // pointed at the new one as well.
                    subSectionGanttVM.RefreshSubSection(newSubSection);
                }

                // LoadVMAsync runs before the save because it rebuilds _structureHelper with the
                // new subsection's id, so the save targets the new subsection rather than the fake
                // one.
                await LoadVMAsync(null);
                await _structureHelper.Save();
                // this variable is used to notice the parent MinuteEdition VM to prevent from discarding a newly initialized subSection
                _hasBeenInitializedInTheCurrentEdition = true;

                OnPropertyChanged(nameof(IsSubSectionFake));
            }

            IsLoading = false;
        }

        private async Task GoToPlanningDateAsync()
        {
            // The date is only used when the picker returns a DateTime; any other result (for
            // example a cancelled pick) leaves the Gantt where it is.
            var selectedDate = DateTime.MinValue.Date;

            // Until 24/08/2021, we used to allow to pick up any date time, but when trying to go to a planning date time,
            // if the selected date time was not matching weekends, the planning would not automatically go to this date
            // Then, we decided to use only the Day mode for the pickup, until we figure out a proper way to have the steps
            // of the gantt item equal to the calendar steps
            if (await CalendarServices.PickDateAsync(CalendarDateMode.Day, DateTools.LocalTodayAtMidnightUtc()) is DateTime date)
            {
                selectedDate = date;
                GanttVM.AskForMoveTo(selectedDate);
            }
        }

        private async Task ShowLegendAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new GanttLegendPopup());
        }

        private async Task SwitchSectionModeAsync()
        {
            IsLoading = true;

            // The mode is toggled and persisted, and then the view model reloads, so LoadVMAsync
            // picks the Gantt or list loading path for the new mode.
            VisualizationMode = VisualizationMode == MinuteTreeVisualizationMode.Planning ? MinuteTreeVisualizationMode.List : MinuteTreeVisualizationMode.Planning;
            UserSettings.PreferredMinuteVisualizationMode = VisualizationMode;

            await UserSettings.SaveForImport();

            await LoadVMAsync(null);

            IsLoading = false;
        }

        /// <summary>
        /// In List mode this opens or closes the tree nodes of RootNode. In Planning mode it
        /// changes the Gantt item trees instead and then asks the Gantt to redraw.
        /// </summary>
        private void SetExpandAll(bool expanded)
        {
            if (VisualizationMode == MinuteTreeVisualizationMode.List)
            {
                foreach (var node in RootNode.GetChildren(false).OfType<Tree<MinuteElementViewModelBase>>())
                {
                    node.IsOpen = expanded;
                }
            }
            else
            {
                foreach (var node in GanttVM.GanttItems.GetChildren(false).OfType<Tree<GanttItemViewModel>>())
                {
                    node.IsOpen = expanded;
                }

                GanttVM.AskForRedraw();
            }
        }

        /// <summary>
        /// The clipboard and trash panels are mutually exclusive. Opening one closes the other and
        /// the import popup, which also discards any pending imported note.
        /// </summary>
        private void SwitchClipboardVisibility()
        {
            if (ClipboardVM.Show)
            {
                ClipboardVM.Show = false;
            }
            else
            {
                TrashVM.Show = false;
                ShowImportTypeSelectionPopup = false;
                ClipboardVM.ShowClipboard();
            }
        }

        private void SwitchTrashVisibility()
        {
            if (TrashVM.Show)
            {
                TrashVM.Show = false;
            }
            else
            {
                ClipboardVM.Show = false;
                ShowImportTypeSelectionPopup = false;
                TrashVM.ShowClipboard();
            }
        }

        /// <summary>
        /// Collects the selected nodes, with duplicates removed, and does nothing when the list is
        /// empty or the user declines the confirmation, whose message shows the count.
        /// </summary>
        private async Task DeleteSelectionAsync()
        {
            var selectedItems = RootNode.GetChildren(false)
                .OfType<INode<MinuteElementViewModelBase>>()
                .Where(item => item.Data.IsSelected).Distinct().ToList();

            if (selectedItems.Any()
                && await AppViewModel.Instance.MessageAsync(Wording.Business.delete, string.Format(Wording.Minutes.confirmItemsDeletion, selectedItems.Count), Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                var selectedTrees = selectedItems.OfType<ITree<MinuteElementViewModelBase>>();

                // Drops every selected item that has a selected tree among its parents, since
                // removing the tree already handles it. Example: with folder A and its child B
                // both selected, B is removed from the list, and B's element is still removed from
                // the changes through A in RemoveElementAndChildren.
                selectedItems.RemoveAll(item => selectedTrees.Intersect(item.GetParents()).Any());
                var elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(_section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id);

                // For each remaining item, the removal is recorded in the changes object, the
                // element is added to the trash, and the node is detached from its parent. The
                // changes are saved once, after the loop.
                foreach (var item in selectedItems)
                {
                    RemoveElementAndChildren(item, elementsChanges);

                    await MinuteElementsClipboardManager.AddElementToTrashAsync(_section.IdRoot, _section.SiteMinuteId, _subSection, item.Data.Element);

                    item.Parent.Remove(item);
                }

                await elementsChanges.SaveForImport();
            }
        }

        /// <summary>
        /// The previous note is cleared and the insertion flag is recorded before any popup is
        /// shown. IsLoading is reset before awaiting the picker, so the loading indicator is not
        /// shown while the user is choosing.
        /// </summary>
        protected async Task PickNoteAsync(bool pickForInsertion = false)
        {
            IsLoading = true;

            _importedNote = null;
            IsNoteImportedForInsertion = pickForInsertion;

            await DisplayPopupService.Instance.CloseAllPopupAsync();

            var pickerVM = new NotePickerPopupViewModel();

            IsLoading = false;

            _importedNote = await pickerVM.PickNoteAsync(_section.IdRoot);

            // A null result, such as a cancelled pick, leaves the import type popup closed.
            if (_importedNote != null)
            {
                HandleNoteImported();
            }
        }

        /// <summary>
        /// The constructor wraps Tree_CollectionChanged and OnRequestInsertion in weak handlers,
        /// and LoadVMAsync calls LoadItemsAsync in List mode.
        /// </summary>
        protected abstract void Tree_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
        protected abstract void OnRequestInsertion(object sender, TreeViewInsertionEventArgs e);
        protected abstract Task LoadItemsAsync();

        /// <summary>
        /// Starting any drag closes both panels.
        /// </summary>
        protected virtual void OnDraggableViewDragStarted(object sender, DragChangedArgs e)
        {
            // Close clipboard and deleted elements views
            ClipboardVM.Show = false;
            TrashVM.Show = false;
        }

        protected void HandleNoteImported()
        {
            ShowImportTypeSelectionPopup = true;
        }

        /// <summary>
        /// Removes the node's element from the structure helper and, when the node is a tree, the
        /// element of every node returned by GetChildren(false).
        /// </summary>
        protected void RemoveElementStructureAndChildren(INode<MinuteElementViewModelBase> node)
        {
            _structureHelper.RemoveElement(node.Data.Element);

            if (node is ITree<MinuteElementViewModelBase> tree)
            {
                foreach (var item in tree.GetChildren(false).OfType<INode<MinuteElementViewModelBase>>())
                {
                    _structureHelper.RemoveElement(item.Data.Element);
                }
            }
        }

        /// <summary>
        /// Same walk as RemoveElementStructureAndChildren, but it records removals in the
        /// subsection's element changes. DeleteSelectionAsync uses it.
        /// </summary>
        protected void RemoveElementAndChildren(INode<MinuteElementViewModelBase> node, SubSectionElementsChangesDto dto)
        {
            dto.RemoveSectionElement(node.Data.Element);
            if (node is ITree<MinuteElementViewModelBase> tree)
            {
                foreach (var item in tree.GetChildren(false).OfType<INode<MinuteElementViewModelBase>>())
                {
                    dto.RemoveSectionElement(item.Data.Element);
                }
            }
        }

        /// <summary>
        /// Does nothing when the profile cannot edit. Otherwise it turns selection mode on and,
        /// after a 100 ms delay, marks the requested element selected.
        /// </summary>
        protected async Task OpenSelectionModeAsync(MinuteElementViewModelBase nodeToSelect)
        {
            if (CanProfileEdit)
            {
                IsInSelectionMode = true;

                // In selection mode select item where selection is requested.
                if (nodeToSelect != null)
                {
                    // Force short task delay to select item instantly when requested.
                    await Task.Delay(100);

                    nodeToSelect.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Raised with null event arguments, so subscribers must not rely on them.
        /// </summary>
        protected void NotifyItemAddedAtRootEnd()
        {
            ItemAddedAtRootEnd?.Invoke(this, null);
        }

        /// <summary>
        /// IsTreeEmpty, ShowEmpytMessage and ShowButtonsBar are derived from the root's contents,
        /// so each change to the root's collection re-notifies them.
        /// </summary>
        protected void RootNode_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsTreeEmpty));
            OnPropertyChanged(nameof(ShowEmpytMessage));
            OnPropertyChanged(nameof(ShowButtonsBar));
        }

        /// <summary>
        /// Builds the structure helper from the current _section and _subSection ids, so after a
        /// subsection swap, reloading retargets it. The minute is loaded only to reach its
        /// SiteMinuteInfosId.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            Subtitle = await _subSection.GetNameAsync();
            OnPropertyChanged(nameof(Subtitle));

            var minute = await LazySerialization.GetAsync<SiteMinute>(_section.SiteMinuteId);

            _minuteInfos = await LazySerialization.GetAsync<SiteMinuteInfos>(minute.SiteMinuteInfosId);
            _structureHelper = new MinuteStructureHelper(_section, _subSection, await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(_section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id));
            _preferences = await MinutesAccessor.GetOrCreateMinutePreferencesAsync();

            if (VisualizationMode == MinuteTreeVisualizationMode.Planning)
            {
                await GanttVM.LoadVMAsync();
            }
            else
            {
                await LoadItemsAsync();
            }
        }

        /// <summary>
        /// Detaches the insertion handler from every element in the tree, the clipboard and the
        /// trash. Union merges the three sets, so an element shared by several of them is handled
        /// once. It then removes the static drag subscription added in the constructor and unloads
        /// both panels.
        /// </summary>
        protected override async Task UnloadAsync()
        {
            await base.UnloadAsync();

            foreach (var item in RootNode.GetChildren(false).OfType<INode<MinuteElementViewModelBase>>().Select(node => node.Data)
                .Union(ClipboardVM.Elements.Select(node => node.Data)).Union(TrashVM.Elements.Select(node => node.Data)))
            {
                item.RequestInsertion -= _requestInsertionHandler.Handler;
            }

            DraggableView.DragStarted -= OnDraggableViewDragStarted;

            ClipboardVM.Unload();
            TrashVM.Unload();
        }

        /// <summary>
        /// Each call closes only the first open state, in the order selection mode, clipboard,
        /// trash, import popup, and returns false to stay on the page. For example, with the
        /// clipboard and the import popup both open, the first back closes the clipboard, the
        /// second closes the popup, and the third leaves.
        /// </summary>
        public override async Task<bool> NavigateBackAsync()
        {
            // The "back" button only escape the edition state.
            if (IsInSelectionMode)
            {
                IsInSelectionMode = false;
                return false;
            }

            if (ClipboardVM.Show)
            {
                ClipboardVM.Show = false;
                return false;
            }

            if (TrashVM.Show)
            {
                TrashVM.Show = false;
                return false;
            }

            if (ShowImportTypeSelectionPopup)
            {
                ShowImportTypeSelectionPopup = false;
                return false;
            }

            // If this screen initializes a subsection, it's important to tell the parent screen that he should not discard any change
            return await NavigateBackWithDataAsync(_hasBeenInitializedInTheCurrentEdition ? new MinuteSubSectionInitializedParameter(_section.Id, _subSection) : null);
        }
    }
}
