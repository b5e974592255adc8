/*
 * Shows a meeting-minute subsection as a tree of titles, notes and tasks, and keeps that tree in
 * step with the saved structure and change record. LoadItemsAsync builds the tree from the
 * subsection's elements and its parent-to-children id map, then subscribes every title to a shared
 * collection-changed handler. From then on, Tree_CollectionChanged turns each add or remove into
 * structure and change-record updates, under a shared mutex. Palette items (NoteToDrop,
 * TaskToDrop, TitleToDrop), drops, insertion menus and imports all add nodes to the tree. New
 * elements then open a creation editor, and HandleEditionResult saves, trashes or discards
 * according to its outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.PicturesPopup;
using BatMobile.Site.NoteImport;
using BatMobile.Skeleton.Navigation;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Controls.TreeView;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Synchronization;
using System.Collections.Specialized;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class NotesMinuteTreeViewModel : MinuteTreeViewModelBase
    {
        
        #region Variables Locales

        /// <summary>
        /// Id of the last node removed from any subscribed tree. A move arrives as a Remove
        /// followed by an Add of the same node, and HandleNewNodeAddedAsync uses this id to avoid
        /// flagging a moved element as newly added.
        /// </summary>
        string _lastRemovedElementId;
        /// <summary>
        /// True only while BuildNodeForClipboard runs, so CreateTree leaves clipboard and trash
        /// trees unsubscribed until HandleNewNodeAddedAsync subscribes them after a paste.
        /// </summary>
        bool _isBuildingForClipboard;
        object _dragContext;

        /// <summary>
        /// The three palette items that can be dragged into the tree. HandleNewElementDroppedAsync
        /// recognises them by reference, then replaces each one with a fresh instance once it has
        /// been used.
        /// </summary>
        INode<MinuteElementViewModelBase> _taskToDrop;
        INode<MinuteElementViewModelBase> _noteToDrop;
        INode<MinuteElementViewModelBase> _titleToDrop;

        #endregion


        #region Variables Publiques

        public INode<MinuteElementViewModelBase> TaskToDrop
        {
            get => _taskToDrop;
            set
            {
                _taskToDrop = value;
                OnPropertyChanged();
            }
        }
        
        public INode<MinuteElementViewModelBase> NoteToDrop
        {
            get => _noteToDrop;
            set
            {
                _noteToDrop = value;
                OnPropertyChanged();
            }
        }
        
        public INode<MinuteElementViewModelBase> TitleToDrop
        {
            get => _titleToDrop;
            set
            {
                _titleToDrop = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The setter raises DropZoneColor only when a drag starts (non-null value), because the
        /// color depends on what is dragged. ShowEmptyDropZone is raised on every change because it
        /// must also hide when the drag ends.
        /// </summary>
        public object DragContext
        {
            get => _dragContext;
            set
            {
                _dragContext = value;
                OnPropertyChanged();

                if (value != null)
                {
                    OnPropertyChanged("DropZoneColor");
                }
                
                OnPropertyChanged("ShowEmptyDropZone");
            }
        }

        /// <summary>
        /// The empty-tree drop target appears only while something is being dragged and the tree
        /// has no nodes.
        /// </summary>
        public bool ShowEmptyDropZone => DragContext != null && IsTreeEmpty;

        #endregion


        #region Propriétés Publiques

        public virtual Color DefaultMinuteNoteColor => (Color)Application.Current.Resources["MinuteNoteColor"];

        /// <summary>
        /// A dragged note leaf gives the task color or the note color depending on IsTask. Anything
        /// else, such as a title tree or no drag at all, falls back to the title color.
        /// </summary>
        public Color DropZoneColor
        {
            get
            {
                if (DragContext is Leaf<MinuteElementViewModelBase> leaf && leaf.Data is MinuteElementNoteViewModel noteVM)
                {
                    return noteVM.IsTask
                        ? (Color) Application.Current.Resources["MinuteTaskColor"]
                        : DefaultMinuteNoteColor;
                }

                return (Color) Application.Current.Resources["MinuteTitleColor"];
            }
        }

        public MutexAsyncCommand<bool> AddNoteFromImportCommand { get; set; }
        public MutexAsyncCommand<bool> AddRootNoteCommand { get; set; }
        public MutexAsyncCommand AddRootTitleCommand { get; set; }

        public MutexAsyncCommand<MinuteElementTitleViewModel> EditTitleCommand { get; set; }
        public MutexAsyncCommand<MinuteElementNoteViewModel> EditNoteCommand { get; set; }
        
        public Command<DroppableEffectArgs> DropInTitleCommand { get; set; }
        public Command DropAtRootCommand { get; set; }
        public Command<DroppableEffectArgs> ExpandTitleCommand { get; set; }

        #endregion


        #region Constructeurs

        public NotesMinuteTreeViewModel( MinuteSubSectionWithElements subSectionWithElements,
        MinuteMultiSection section,
        SiteMinuteViewModel minuteVM)
            : base(subSectionWithElements, section, minuteVM)
        {
            AddRootNoteCommand = new MutexAsyncCommand<bool>(AddRootNoteAsync);
            AddNoteFromImportCommand = new MutexAsyncCommand<bool>(AddNoteFromImportAsync);
            AddRootTitleCommand = new MutexAsyncCommand(AddRootTitleAsync);
            
            // Titles can only be edited or toggled when the profile may edit. Notes have no such
            // guard here; SelectOrEditNoteAsync checks CanProfileEdit itself and falls back to the
            // picture gallery.
            EditTitleCommand = new MutexAsyncCommand<MinuteElementTitleViewModel>(SelectOrEditTitleAsync, titleVM => CanProfileEdit);
            EditNoteCommand = new MutexAsyncCommand<MinuteElementNoteViewModel>(SelectOrEditNoteAsync);
            
            DropInTitleCommand = new Command<DroppableEffectArgs>(async args => await DropInTitle( args));
            DropAtRootCommand = new Command(async () => await DropAtRootAsync());

            ExpandTitleCommand = new Command<DroppableEffectArgs>(ExpandTitle);

            // Clipboard and trash receive the builders that turn a stored item back into a tree
            // node. Trash uses regular note view models, the clipboard uses temporary ones (see
            // CreateNoteForClipboard).
            ClipboardVM = new MinuteElementsClipboardViewModel(section.SiteMinuteId, BuildNodeForClipboard, null, new List<string>() { "PpspsSubSection", "WeatherSubSection" });
            TrashVM = new MinuteElementsTrashViewModel(section.SiteMinuteId, BuildNodeForTrash, null, new List<string>() { "PpspsSubSection", "WeatherSubSection" });
        }

        /// <summary>
        /// Runs while a drag hovers over a title, opening it so its children become drop targets.
        /// On Android, after a short wait for the expansion, the current drag is dispatched again
        /// from the enclosing TreeView so the drag in progress carries on over the newly shown
        /// items.
        /// </summary>
        async void ExpandTitle(DroppableEffectArgs args)
        {
            if (args.DragParameter is ITree dragOverItem)
            {
                dragOverItem.IsOpen = true;

                if (Device.RuntimePlatform == "Android" && args.EffectDispatcher is IDroppableEffectDispatcher droppableEffectDispatcher)
                {
                    await Task.Delay(100);
                    droppableEffectDispatcher.DispatchCurrentStartedDragEventFromParentOfType<SolbeRia.XForms.SDK.Controls.TreeView.TreeView>();
                }
            }
        }

        /// <summary>
        /// The node is detached from its old parent before being added, so the Remove then Add pair
        /// reaches Tree_CollectionChanged as a move. If the title's Accept rejects the node,
        /// nothing changes.
        /// </summary>
        async Task DropInTitle(DroppableEffectArgs args)
        {
            if (args.DragContext is INode droppedElement && args.DragParameter is ITree itemToPopulate && itemToPopulate.Accept(droppedElement))
            {
                droppedElement.Parent?.Remove(droppedElement);
                itemToPopulate.Add(droppedElement);
                itemToPopulate.IsOpen = true;
                await HandleNewElementDroppedAsync(droppedElement);
            }
        }

        /// <summary>
        /// Uses the view model's DragContext rather than the effect arguments, and appends the node
        /// at the end of the root.
        /// </summary>
        async Task DropAtRootAsync()
        {
            if (DragContext is INode<MinuteElementViewModelBase> droppedNode)
            {
                RootNode.Add(droppedNode);
                await HandleNewElementDroppedAsync(droppedNode);
            }
        }

        async Task SelectOrEditTitleAsync(MinuteElementTitleViewModel titleVM)
        {
            if (IsInSelectionMode)
            {
                titleVM.IsSelected = !titleVM.IsSelected;
            }
            else
            {
                await EditTitleAsync(titleVM);
            }
        }
        
        /// <summary>
        /// In selection mode a tap only toggles selection. Otherwise editors open the note, and
        /// read-only profiles get the picture gallery, but only when the note has at least one
        /// picture.
        /// </summary>
        async Task SelectOrEditNoteAsync(MinuteElementNoteViewModel noteVM)
        {
            if (IsInSelectionMode)
            {
                noteVM.IsSelected = !noteVM.IsSelected;
            }
            else if (CanProfileEdit)
            {
                await EditNoteAsync(noteVM);
            }
            else if(noteVM.Element is MinuteElementNote note && note.Pictures.Count > 0)
            {
                await OpenPicturesGalery(note);
            }
        }

        async Task OpenPicturesGalery(MinuteElementNote note)
        {
            MinuteElementPicturesPopupViewModel popupVM = new MinuteElementPicturesPopupViewModel(note);
            await popupVM.ShowPopupAsync();
        }

        /// <summary>
        /// A brand-new title gets an id from IdFactory for the MinuteElementTitle type. Like every
        /// element view model built here, it is subscribed to the shared insertion handler so its
        /// insertion menu reaches OnRequestInsertion.
        /// </summary>
        MinuteElementTitleViewModel CreateTitle()
        {
            MinuteElementTitleViewModel titleVM = new MinuteElementTitleViewModel(new MinuteElementTitle(Skeleton.Save.IdFactory.CreateId(typeof(MinuteElementTitle)), _minuteInfos.ReportNumber), _minuteInfos);
            titleVM.RequestInsertion += _requestInsertionHandler.Handler;

            return titleVM;
        }

        MinuteElementTitleViewModel CreateTitle(MinuteElementBase title)
        {
            MinuteElementTitleViewModel titleVM = new MinuteElementTitleViewModel(title, _minuteInfos);
            titleVM.RequestInsertion += _requestInsertionHandler.Handler;

            return titleVM;
        }

        /// <summary>
        /// While an imported note is pending, the dragged node's element is filled from it and the
        /// note view model reloaded, so the dropped item carries the imported content. The import
        /// type popup is closed whatever was dragged.
        /// </summary>
        protected override async void OnDraggableViewDragStarted(object sender, DragChangedArgs e)
        {
            base.OnDraggableViewDragStarted(sender, e);

            if (_importedNote != null && e.DragContext is INode<MinuteElementViewModelBase> draggedNode)
            {
                await NoteHelper.CompleteMinuteElementAsync(_importedNote, draggedNode.Data, _minuteInfos);

                if (draggedNode.Data is MinuteElementNoteViewModel noteVM)
                {
                    noteVM.LoadVMAsync();
                }
            }

            ShowImportTypeSelectionPopup = false;
        }

        #endregion


        #region Méthodes Publiques

        /// <summary>
        /// Builds a title subtree recursively. Child ids come from the structure map under the
        /// title's id; each id is resolved in the element list, and ids with no matching element
        /// give a null node and are skipped. For example, a Root list of T1, T1 listing N1 and T2,
        /// and T2 listing N2 produce T1 holding leaf N1 and subtree T2 holding leaf N2. Without
        /// explicit lists, the subsection's own elements and structure are used.
        /// </summary>
        protected virtual Tree<MinuteElementViewModelBase> BuildTree(
            MinuteElementBase element,
            List<MinuteElementBase> elements = null,
            Dictionary<string, List<string>> structure = null)
        {
            Tree<MinuteElementViewModelBase> node = CreateTree(CreateTitle(element));

            elements = elements ?? _subSection.Elements;
            structure = structure ?? _subSection.Structure;

            if (structure.TryGetValue(element.Id, out var childrenIds))
            {
                foreach (var childId in childrenIds)
                {
                    var childElement = elements.FirstOrDefault(elem => elem.Id == childId);

                    var childNode = BuildNode(childElement, elements, structure);

                    if (childNode != null)
                    {
                        node.Add(childNode);
                    }
                }
            }

            return node;
        }

        /// <summary>
        /// The node kind is chosen by the id prefix, not by the element's runtime type: ids
        /// starting with MinuteElementTitle become subtrees, everything else a leaf. A null
        /// element, or a null view model from CreateNote, yields null, and callers skip it.
        /// </summary>
        protected virtual INode<MinuteElementViewModelBase> BuildNode(
            MinuteElementBase element,
            List<MinuteElementBase> elements = null,
            Dictionary<string, List<string>> structure = null)
        {
            if (element != null)
            {
                if (element.Id.StartsWith("MinuteElementTitle"))
                {
                    return BuildTree(element, elements, structure);
                }
                else
                {
                    MinuteElementViewModelBase noteVM = CreateNote(element);
                    if (noteVM != null)
                    {
                        return new Leaf<MinuteElementViewModelBase>(noteVM);
                    }
                }
            }
            return null;
        }
        
        protected INode<MinuteElementViewModelBase> BuildNodeForTrash(MinuteElementsClipboardItem clipboardItem)
        {
            return BuildNodeForClipboard(clipboardItem, forTrash: true);
        }
        
        protected INode<MinuteElementViewModelBase> BuildNodeForClipboard(MinuteElementsClipboardItem clipboardItem)
        {
            return BuildNodeForClipboard(clipboardItem, forTrash: false);
        }

        /// <summary>
        /// Only two clipboard shapes are rebuilt. The first is a single root entry whose first
        /// element is a title, giving a full subtree. The second is exactly one element, giving a
        /// leaf. Any other shape, or a root id that matches no element, returns null. The flag is
        /// cleared on every exit so later CreateTree calls subscribe again.
        /// </summary>
        protected virtual INode<MinuteElementViewModelBase> BuildNodeForClipboard(MinuteElementsClipboardItem clipboardItem, bool forTrash = false)
        {
            _isBuildingForClipboard = true;

            if (clipboardItem.Structure != null &&
                clipboardItem.Structure.ContainsKey("Root") &&
                clipboardItem.Structure["Root"].Count == 1 && 
                clipboardItem.Elements.FirstOrDefault() is MinuteElementTitle)
            {
                MinuteElementBase title = clipboardItem.Elements
                    .FirstOrDefault(elem => elem.Id == clipboardItem.Structure["Root"].First());

                if (title != null)
                {
                    var returnedTree = BuildTree(title, clipboardItem.Elements, clipboardItem.Structure);
                    _isBuildingForClipboard = false;
                    return returnedTree;
                }
            }
            else if (clipboardItem.Elements.Count == 1)
            {
                var returnedNote = CreateNoteForClipboard(clipboardItem.Elements.First(), forTrash);
                if (returnedNote != null)
                {
                    _isBuildingForClipboard = false;
                    return new Leaf<MinuteElementViewModelBase>(returnedNote);
                }
            }

            _isBuildingForClipboard = false;

            return null;
        }

        /// <summary>
        /// Titles start closed. A tree created after the initial load, and not for the clipboard,
        /// is subscribed at once. During LoadItemsAsync, _isLoaded is false, so subscription is
        /// left to the bulk pass at the end of loading.
        /// </summary>
        protected Tree<MinuteElementViewModelBase> CreateTree(MinuteElementViewModelBase tree)
        {
            var noteTree = new Tree<MinuteElementViewModelBase>(tree);
            noteTree.IsOpen = false;
            if (_isLoaded && !_isBuildingForClipboard)
            {
                noteTree.CollectionChanged += _treeCollectionChangedAfterInitHandler.Handler;
            }

            return noteTree;
        }

        protected async Task<MinuteElementEditionType> EditNoteAsync(MinuteElementNoteViewModel noteVM)
        {
            return await OpenNoteEditorAsync(noteVM, false);
        }
        
        protected async Task<MinuteElementEditionType> CreateNoteAsync(MinuteElementNoteViewModel noteVM)
        {
            return await OpenNoteEditorAsync(noteVM, true);
        }

        protected virtual MinuteElementEditionViewModelBase CreateNoteEditor(MinuteElementViewModelBase elementVM)
        {
            if (elementVM is MinuteElementNoteViewModel noteVM)
            {
                return new MinuteElementNoteEditionViewModel(noteVM, _section, _subSection, true, true);
            }

            return null;
        }

        /// <summary>
        /// Opens the creation or edit popup, applies its outcome to the tree and saved data, then
        /// returns the outcome so callers can decide whether to keep a new node.
        /// </summary>
        protected async Task<MinuteElementEditionType> OpenNoteEditorAsync(MinuteElementNoteViewModel noteVM, bool forCreation)
        {
            MinuteElementEditionViewModelBase popupVM = CreateNoteEditor(noteVM);

            var editionResult = await (forCreation
                ? popupVM.CreateAsync()
                : popupVM.EditAsync());

            await HandleEditionResult(noteVM, editionResult);

            return editionResult;
        }

        protected async Task<MinuteElementEditionType> EditTitleAsync(MinuteElementTitleViewModel titleVM)
        {
            return await OpenTitleEditorAsync(titleVM, false);
        }
        
        protected async Task<MinuteElementEditionType> CreateTitleAsync(MinuteElementTitleViewModel titleVM)
        {
            return await OpenTitleEditorAsync(titleVM, true);
        }

        protected async Task<MinuteElementEditionType> OpenTitleEditorAsync(MinuteElementTitleViewModel titleVM, bool forCreation)
        {
            MinuteElementTitleEditionViewModel popupVM = new MinuteElementTitleEditionViewModel(titleVM, _section, _subSection, true);

            var editionResult = await (forCreation
                ? popupVM.CreateAsync()
                : popupVM.EditAsync());

            await HandleEditionResult(titleVM, editionResult);

            return editionResult;
        }

        /// <summary>
        /// None means the popup was cancelled, and nothing is written. Modified saves the structure
        /// and records the element as edited, flagged as locally added when its id is in
        /// LocalAddedElements. Deleted moves the element to the trash, detaches its node and drops
        /// it and its children from the change record. The change record is saved afterwards in
        /// both non-None cases.
        /// </summary>
        protected async Task HandleEditionResult(MinuteElementViewModelBase elementVM, MinuteElementEditionType editionResult)
        {
            if (editionResult != MinuteElementEditionType.None)
            {
                SubSectionElementsChangesDto elementsChanges =
                    await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(
                        _section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id);

                if (editionResult == MinuteElementEditionType.Modified)
                {
                    using (await _mutex.LockAsync())
                    {
                        await _structureHelper.Save();
                    }

                    elementsChanges.AddToEditedSectionElements(elementVM.Element,
                        elementsChanges.LocalAddedElements.Any(elemId => elemId == elementVM.Element.Id));
                }
                else if (editionResult == MinuteElementEditionType.Deleted)
                {
                    // The node is matched by view model reference among the nodes returned by
                    // RootNode.GetChildren(false). When none matches, nothing is trashed or
                    // removed.
                    INode<MinuteElementViewModelBase> correspondingNode =
                        RootNode.GetChildren(false)
                            .OfType<INode<MinuteElementViewModelBase>>()
                            .FirstOrDefault(child => child.Data == elementVM);

                    if (correspondingNode != null)
                    {
                        await MinuteElementsClipboardManager.AddElementToTrashAsync(_section.IdRoot, _section.SiteMinuteId, _subSection, elementVM.Element);

                        // Detaching fires the parent's collection-changed handler, which updates
                        // the structure. RemoveElementAndChildren then handles the change record.
                        correspondingNode.Parent.Remove(correspondingNode);
                        RemoveElementAndChildren(correspondingNode, elementsChanges);
                    }
                }

                using (await _mutex.LockAsync())
                {
                    await elementsChanges.SaveForImport();
                }
            }
        }

        protected virtual MinuteElementNoteViewModel CreateNote(MinuteElementBase note)
        {
            MinuteElementNoteViewModel noteVM = new MinuteElementNoteViewModel(note, _minuteInfos);
            noteVM.RequestInsertion += _requestInsertionHandler.Handler;

            return noteVM;
        }

        /// <summary>
        /// Trash restores use the regular note view model. Clipboard pastes use
        /// TempMinuteElementNoteViewModel, and both are wired to the insertion handler.
        /// </summary>
        protected virtual MinuteElementNoteViewModel CreateNoteForClipboard(MinuteElementBase note, bool forTrash)
        {
            if (forTrash)
            {
                return CreateNote(note);
            }
            else
            {
                TempMinuteElementNoteViewModel noteVM = new TempMinuteElementNoteViewModel(note, _minuteInfos);
                noteVM.RequestInsertion += _requestInsertionHandler.Handler;

                return noteVM;
            }
        }

        protected virtual MinuteElementNoteViewModel CreateNote(bool isTask = true)
        {
            // false creates a Note and true creates a Task, matching the two palette items.
            MinuteNoteType noteType = isTask ? MinuteNoteType.Task : MinuteNoteType.Note;

            // A new note gets a fresh id plus the minute's report number and date, formatted with
            // the user's date format preference.
            MinuteElementNoteViewModel noteVM = new MinuteElementNoteViewModel(
                new MinuteElementNote(
                    Skeleton.Save.IdFactory.CreateId(typeof(MinuteElementNote)),
                    _minuteInfos.ReportNumber,
                    _minuteInfos.Date,
                    _preferences.DateFormat) { Type = noteType }, 
                _minuteInfos);
            noteVM.RequestInsertion += _requestInsertionHandler.Handler;

            return noteVM;
        }

        /// <summary>
        /// The whole update runs under the shared mutex so concurrent tree events don't interleave
        /// their structure writes. Added items get consecutive indexes from NewStartingIndex: two
        /// items added at index 3 are recorded at 3 and 4. Removed items lose their structure
        /// entries, and the last removed id is kept for move detection. The change record and
        /// structure are saved after each event.
        /// </summary>
        protected override async void Tree_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            using (await _mutex.LockAsync())
            {
                SubSectionElementsChangesDto elementsChanges =
                    await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(
                        _section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id);

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    int index = e.NewStartingIndex;

                    foreach (INode<MinuteElementViewModelBase> newItem in e.NewItems.OfType<INode<MinuteElementViewModelBase>>())
                    {
                        await HandleNewNodeAddedAsync(newItem, index, elementsChanges);
                        ++index;
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (INode<MinuteElementViewModelBase> oldItem in e.OldItems.OfType<INode<MinuteElementViewModelBase>>())
                    {
                        RemoveElementStructureAndChildren(oldItem);
                        _lastRemovedElementId = oldItem.Data.Element.Id;
                    }
                }

                await elementsChanges.SaveForImport();
                await _structureHelper.Save();
            }
        }

        /// <summary>
        /// The clipboard and trash paste checks both run for every added node. The element is
        /// recorded under Root when the parent tree has no parent, otherwise under the parent
        /// title's id at the given position.
        /// </summary>
        protected async Task HandleNewNodeAddedAsync(INode<MinuteElementViewModelBase> node, int index, SubSectionElementsChangesDto elementsChangesDto, bool? isNew = null)
        {
            // Clipboard add management
            bool isFromTrash = await MinuteElementsClipboardManager.HandleTrashItemPasted(_section, node);
            bool isFromClipboard = await MinuteElementsClipboardManager.HandleClipboardItemPasted(_section, node);

            var parent = node.Parent;

            if (parent is ITree<MinuteElementViewModelBase> parentTree)
            {
                _structureHelper.AddElement(node.Data.Element, parentTree.Parent == null
                    ? "Root" : parentTree.Data.Id, index);

                // Without an explicit value, a node counts as new unless it is the one just
                // removed (a move), though a trash restore always counts as new. Children inherit
                // the parent's answer and are recorded at indexes 0, 1, 2 under it.
                bool isNewElement = isNew.HasValue ? isNew.Value : _lastRemovedElementId != node.Data.Element.Id || isFromTrash;

                if (isNewElement)
                {
                    elementsChangesDto.AddToEditedSectionElements(node.Data.Element, true);
                }

                if (node is Tree<MinuteElementViewModelBase> tree && tree.HasItems)
                {
                    int childIndex = 0;

                    foreach (INode<MinuteElementViewModelBase> childNode in tree.Items.OfType<INode<MinuteElementViewModelBase>>())
                    {
                        await HandleNewNodeAddedAsync(childNode, childIndex, elementsChangesDto, isNew: isNewElement);

                        ++childIndex;
                    }
                }
            }

            // Pasted subtrees were built with subscription suppressed, so their nested titles are
            // subscribed here to keep later edits inside them tracked.
            if ((isFromClipboard || isFromTrash) && node is ITree tree2)
            {
                foreach (Tree<MinuteElementViewModelBase> childTree in tree2.GetChildren(true).OfType<Tree<MinuteElementViewModelBase>>())
                {
                    childTree.CollectionChanged += _treeCollectionChangedAfterInitHandler.Handler;
                }
            }
        }

        /// <summary>
        /// Creates a note or task. If an imported note is pending, the new note takes its content
        /// before it is wrapped in a leaf.
        /// </summary>
        protected async Task<INode<MinuteElementViewModelBase>> GetNewNoteFromImportContextAsync(bool isTask)
        {
            MinuteElementNoteViewModel newNote = CreateNote(isTask);

            if (_importedNote != null)
            {
                await NoteHelper.CompleteMinuteElementAsync(_importedNote, newNote, _minuteInfos);
                newNote.LoadVMAsync();
            }

            return new Leaf<MinuteElementViewModelBase>(newNote);
        }

        /// <summary>
        /// When an imported note is being inserted at a chosen place, the new leaf goes to the
        /// parent and index saved by OnRequestInsertion, and only if creation returns Modified.
        /// Otherwise the note is appended at the root.
        /// </summary>
        protected virtual async Task AddNoteFromImportAsync(bool isTask)
        {
            if (IsNoteImportedForInsertion)
            {
                var newNode = await GetNewNoteFromImportContextAsync(isTask);

                if (newNode.Data is MinuteElementNoteViewModel noteVM &&
                    await CreateNoteAsync(noteVM) == MinuteElementEditionType.Modified)
                {
                    _importInsertionData.Item1.Add(newNode, _importInsertionData.Item2);
                }
            }
            else
            {
                await AddRootNoteAsync(isTask);
            }

            ShowImportTypeSelectionPopup = false;
        }

        /// <summary>
        /// The node is added only when the creation popup returns Modified, so a cancelled note
        /// never reaches the tree or the saved data.
        /// </summary>
        protected virtual async Task AddRootNoteAsync(bool isTask)
        {
            var newNode = await GetNewNoteFromImportContextAsync(isTask);

            if (newNode.Data is MinuteElementNoteViewModel noteVM &&
                await CreateNoteAsync(noteVM) == MinuteElementEditionType.Modified)
            {
                RootNode.Add(newNode);
                NotifyItemAddedAtRootEnd();
            }
            else if (newNode is Tree<MinuteElementViewModelBase> newTree)
            {
                newTree.Dispose();
            }
        }

        /// <summary>
        /// The title tree is created before the popup and disposed when creation returns anything
        /// other than Modified.
        /// </summary>
        protected async Task AddRootTitleAsync()
        {
            MinuteElementTitleViewModel newTitle = CreateTitle();
            Tree<MinuteElementViewModelBase> newNode = CreateTree(newTitle);

            if (await CreateTitleAsync(newTitle) == MinuteElementEditionType.Modified)
            {
                RootNode.Add(newNode);
                NotifyItemAddedAtRootEnd();
            }
            else
            {
                newNode.Dispose();
            }
        }

        /// <summary>
        /// After the base load, one fresh palette item of each kind is prepared for dragging.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            await base.LoadVMAsync(initData, ct);
            CreateNextNote();
            CreateNextTitle();
            CreateNextTask();
        }

        /// <summary>
        /// Reloading first unsubscribes the root and clears _isLoaded. Clearing and rebuilding then
        /// don't reach Tree_CollectionChanged, and CreateTree doesn't subscribe the new titles one
        /// by one.
        /// </summary>
        protected override async Task LoadItemsAsync()
        {
            if (_isLoaded)
            {
                RootNode.CollectionChanged -= _treeCollectionChangedAfterInitHandler.Handler;
            }

            _isLoaded = false;

            RootNode.Clear();
            // First, check for elements that do not have a parent (root items)
            if (_subSection.Structure.TryGetValue("Root", out var rootItems))
            {
                foreach (var rootNodeId in rootItems)
                {
                    var rootElem = _subSection.Elements.FirstOrDefault(elem => elem.Id == rootNodeId);
                    var rootNode = BuildNode(rootElem);

                    if (rootNode != null)
                    {
                        RootNode.Add(rootNode);
                    }
                }
            }

            // Then, process elements that have no parent or whose parent no longer exists
            var allChildrenIds = _subSection.Structure.SelectMany(kvp => kvp.Value).ToList();

            // An element is an orphan when no structure list contains its id, or when the key
            // holding it is neither Root nor an existing element's id. For example, with N5 listed
            // only under X and no element X, N5 is placed at the root.
            foreach (var element in _subSection.Elements)
            {
                // FirstOrDefault on the dictionary gives a default pair with a null key when no
                // list holds the id, which is what the null check catches.
                var parentKey = _subSection.Structure.FirstOrDefault(kvp => kvp.Value.Contains(element.Id)).Key;

                if (parentKey == null || (parentKey != "Root" && !_subSection.Elements.Any(elem => elem.Id == parentKey)))
                {
                    var orphanNode = BuildNode(element);

                    if (orphanNode != null)
                    {
                        RootNode.Add(orphanNode);
                    }
                }
            }

            foreach (var newNote in RootNode.GetChildren(false).OfType<Leaf<MinuteElementViewModelBase>>().Select(leaf => leaf.Data).OfType<MinuteElementNoteViewModel>())
            {
                newNote.LoadVMAsync();
            }

            // We subscribe to treeItems to allow list changing on runtime
            foreach (var modifiedTree in RootNode.GetChildren(true).OfType<ITree>())
            {
                modifiedTree.CollectionChanged += _treeCollectionChangedAfterInitHandler.Handler;
            }

            // Set last so that titles created from now on by CreateTree are subscribed at once.
            _isLoaded = true;      
        }

        /// <summary>
        /// Under variants insert at nodeIndex + 1 in the same parent, right after the requesting
        /// node. Inside variants act only on titles and append at the end of their children.
        /// Imported-note variants only save the target (parent, index) and open the note picker,
        /// and AddNoteFromImportAsync performs the insertion later. Any note or title created here
        /// then opens its creation popup.
        /// </summary>
        protected override async void OnRequestInsertion(object sender, TreeViewInsertionEventArgs e)
        {
            if (sender is MinuteElementViewModelBase item)
            {
                var treeNodes = RootNode.GetChildren(false);
                var correspondingNode = treeNodes
                    .OfType<INode<MinuteElementViewModelBase>>()
                    .FirstOrDefault(node => node.Data == item);
                if (correspondingNode != null)
                {
                    int nodeIndex = correspondingNode.Parent.IndexOf(correspondingNode);
                    bool isTitle = correspondingNode is ITree<MinuteElementViewModelBase>;
                    MinuteElementViewModelBase newItem = null;

                    switch (e.Type)
                    {
                        case TreeViewInsertionType.TitleUnder:
                            newItem = CreateTitle();
                            correspondingNode.Parent?.Add(CreateTree(newItem), nodeIndex + 1);
                            break;

                        case TreeViewInsertionType.NoteUnder:
                            newItem = CreateNote(false);
                            correspondingNode.Parent?.Add(new Leaf<MinuteElementViewModelBase>(newItem), nodeIndex + 1);
                            break;

                        case TreeViewInsertionType.NoteLibreUnder:
                            _importInsertionData = (correspondingNode.Parent, nodeIndex + 1);
                            await PickNoteAsync(pickForInsertion: true);
                            break;

                        case TreeViewInsertionType.NoteLibreInside:
                            if (isTitle)
                            {
                                _importInsertionData = (correspondingNode as ITree, (correspondingNode as ITree).Items.Count);
                                await PickNoteAsync(pickForInsertion: true);
                            }
                            break;

                        case TreeViewInsertionType.TitleInside:
                            if (isTitle)
                            {
                                newItem = CreateTitle();
                                (correspondingNode as ITree).Add(CreateTree(newItem));
                            }
                            break;

                        case TreeViewInsertionType.NoteInside:
                            if (isTitle)
                            {
                                newItem = CreateNote(false);
                                (correspondingNode as ITree).Add(new Leaf<MinuteElementViewModelBase>(newItem));
                            }
                            break;
                    }
                    
                    if (newItem is MinuteElementNoteViewModel noteVM)
                    {
                        await CreateNoteAsync(noteVM);
                    }
                    else if (newItem is MinuteElementTitleViewModel titleVM)
                    {
                        await CreateTitleAsync(titleVM);
                    }
                }
            }
        }

        /// <summary>
        /// Palette items are recognised by reference, opened in a creation popup and immediately
        /// replaced with a fresh instance. If the popup returns None, the already placed node is
        /// removed from the change record and detached, so a cancelled drop leaves no trace.
        /// Existing nodes that were only moved skip all of this.
        /// </summary>
        public async Task HandleNewElementDroppedAsync(INode droppedElement)
        {
            INode<MinuteElementViewModelBase> droppedNode;
            MinuteElementEditionType editionResult = MinuteElementEditionType.None;

            bool checkForNewElementCancelletion = false;

            if (droppedElement == NoteToDrop)
            {
                editionResult = await CreateNoteAsync(NoteToDrop.Data as MinuteElementNoteViewModel);
                CreateNextNote();
                checkForNewElementCancelletion = true;
            }
            else if (droppedElement == TitleToDrop)
            {
                editionResult = await CreateTitleAsync(TitleToDrop.Data as MinuteElementTitleViewModel);
                CreateNextTitle();
                checkForNewElementCancelletion = true;
            }
            else if (droppedElement == TaskToDrop)
            {
                editionResult = await CreateNoteAsync(TaskToDrop.Data as MinuteElementNoteViewModel);
                CreateNextTask();
                checkForNewElementCancelletion = true;
            }

            if (checkForNewElementCancelletion && editionResult == MinuteElementEditionType.None &&
                droppedElement is INode<MinuteElementViewModelBase> droppedNode2)
            {
                droppedNode = droppedNode2;

                SubSectionElementsChangesDto elementsChanges =
                    await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(
                        _section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id);

                RemoveElementAndChildren(droppedNode, elementsChanges);
                droppedNode.Parent.Remove(droppedElement);

                await elementsChanges.SaveForImport();
            }
        }

        /// <summary>
        /// Replaces the note palette item. The property setter notifies the view, which rebinds to
        /// the new instance.
        /// </summary>
        public virtual void CreateNextNote()
        {
            NoteToDrop = new Leaf<MinuteElementViewModelBase>(CreateNote(isTask: false));
        }

        public void CreateNextTask()
        {
            TaskToDrop = new Leaf<MinuteElementViewModelBase>(CreateNote());
        }

        public void CreateNextTitle()
        {
            TitleToDrop = CreateTree(CreateTitle());
        }

        #endregion
    }
}
