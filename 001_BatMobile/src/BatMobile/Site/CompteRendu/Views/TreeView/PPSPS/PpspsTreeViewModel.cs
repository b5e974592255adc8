/*
 * Shows and edits one sub-section of PPSPS minute elements as a tree. It loads the sub-section's
 * elements, nests them by the parent-to-children id lists in its Structure dictionary, and adds
 * any element not listed there as an extra root. It then handles new notes, drag-and-drop into
 * nodes and insertion requests. Clipboard and trash entries are rebuilt into trees with the same
 * recursive BuildTree. LoadVMAsync must run before any note is created, because new notes take the
 * report number and date from the _minuteInfos it loads.
 */
#region

using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using BatMobile.Site.CompteRendu.Views.TreeView.PPSPS.Edition;
using BatMobile.Skeleton.Navigation;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Skeleton.Save;
using Humanizer;

#endregion

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    public class PpspsTreeViewModel : NotesMinuteTreeViewModel
    {
        public override bool CanSwitchInPlanningMode => false;

        /// <summary>
        /// Bound to drop targets: the drag context carries the dragged node and the drag parameter
        /// carries the tree that receives it.
        /// </summary>
        public Command<DroppableEffectArgs> DropInEntrepriseCommand { get; set; }


        public PpspsTreeViewModel(MinuteSubSectionWithElements subSection, MinuteMultiSection section, SiteMinuteViewModel minuteVM)
                : base(subSection, section, minuteVM)
        {
            DropInEntrepriseCommand = new Command<DroppableEffectArgs>(async args => await DropInEntreprise(args));
            // Clipboard and trash rebuild their stored items through BuildNodeForClipboard and get
            // the same single-entry string list.
            ClipboardVM =
                    new MinuteElementsClipboardViewModel(section.SiteMinuteId,
                                                        BuildNodeForClipboard,
                                                        new List<string> { "PpspsSubSection" });
            TrashVM =
                    new MinuteElementsTrashViewModel(section.SiteMinuteId,
                                                    BuildNodeForClipboard,
                                                    new List<string> { "PpspsSubSection" });
        }

        private async Task DropInEntreprise(DroppableEffectArgs args)
        {
            // The drop is ignored, leaving the tree unchanged, unless the dragged item is a node,
            // the target is a tree and that tree accepts the node.
            if (args.DragContext is INode droppedElement
                    && args.DragParameter is ITree itemToPopulate
                    && itemToPopulate.Accept(droppedElement))
            {
                // Detaching from the old parent first keeps a moved node from sitting in two
                // trees; a node without a parent is simply added.
                droppedElement.Parent?.Remove(droppedElement);
                itemToPopulate.Add(droppedElement);
                // The target is opened so the dropped child is visible straight away.
                itemToPopulate.IsOpen = true;
                await HandleNewElementDroppedAsync(droppedElement);
            }
        }
        protected override MinuteElementEditionViewModelBase CreateNoteEditor(MinuteElementViewModelBase elementVM)
        {
            // Only PPSPS element view models get an editor; any other type returns null.
            if (elementVM is PpspsElementViewModel noteVM)
            {
                return new PpspsEditionViewModel(noteVM, _section, _subSection);
            }

            return null;
        }

        protected override MinuteElementNoteViewModel CreateNote(MinuteElementBase note)
        {
            var noteVM = new PpspsElementViewModel(note, _minuteInfos);
            // Every note built here, loaded or new, is subscribed to the shared insertion-request
            // handler.
            noteVM.RequestInsertion += _requestInsertionHandler.Handler;
            return noteVM;
        }

        protected override MinuteElementNoteViewModel CreateNote(bool isTask = true)
        {
            // A new element gets a fresh id plus the report number and date of the loaded minute
            // infos, and starts as a plain note.
            var noteVM = new PpspsElementViewModel(new MinuteElementVicPpsps(
                        IdFactory.CreateId(typeof(MinuteElementVicPpsps)),
                        _minuteInfos.ReportNumber,
                        _minuteInfos.Date)
            {
                Type = CompteRendu.Elements.MinuteNoteType.Note,
            }, _minuteInfos);
            noteVM.RequestInsertion += _requestInsertionHandler.Handler;
            return noteVM;
        }
        
        protected override async void OnRequestInsertion(object sender, TreeViewInsertionEventArgs e)
        {
            if (sender is PpspsElementViewModel noteSender)
            {
                var treeNodes = RootNode.GetChildren(false);
                // Matches by reference, comparing each node's Data with the note that raised the
                // request.
                var correspondingNode = treeNodes.OfType<INode<MinuteElementViewModelBase>>().FirstOrDefault(node => node.Data == noteSender);
                if (correspondingNode != null)
                {
                    // The note is created before the insertion type is checked; in the default
                    // case the method returns without placing it or opening its editor.
                    PpspsElementViewModel newNote = CreateNote() as PpspsElementViewModel;

                    switch (e.Type)
                    {
                        case TreeViewInsertionType.TitleUnder:
                            // Inserts as the next sibling: if the sender is at index 2 in its
                            // parent, the new note goes to index 3.
                            correspondingNode.Parent?.Add(CreateTree(newNote), correspondingNode.Parent.IndexOf(correspondingNode) + 1);
                            break;
                        case TreeViewInsertionType.TitleInside:
                            // A note can only be nested inside a node that is a tree; it is
                            // appended as the last child.
                            if (correspondingNode is ITree<MinuteElementViewModelBase> treeNode)
                            {
                                var node = CreateTree(newNote);
                                treeNode.Add(node);
                            }
                            break;
                        default:
                            return;
                    }

                    // The editor opens after the node is already in the tree. AddRootNoteAsync
                    // instead adds its node only once editing reports Modified.
                    await CreateNoteAsync(newNote);
                    
                }
            }
        }

        /// <summary>
        /// Recursively builds a subtree. The structure maps an element id to its ordered child ids,
        /// for example "A" to ["B", "C"], which gives A with children B then C. Child ids with no
        /// matching element are skipped. Without arguments it uses the sub-section's own elements
        /// and structure.
        /// </summary>
        protected override Tree<MinuteElementViewModelBase> BuildTree(MinuteElementBase element, List<MinuteElementBase> elements = null, Dictionary<string, List<string>> structure = null)
        {
            var newNode = CreateTree(CreateNote(element));

            elements = elements ?? _subSection.Elements;
            structure = structure ?? _subSection.Structure;

            if (structure.TryGetValue(element.Id, out var childrenIds))
            {
                foreach (var childId in childrenIds)
                {
                    var child = elements.FirstOrDefault(elem => elem.Id == childId);
                    if (child != null)
                    {
                        var tree = BuildTree(child, elements, structure);
                        newNode.Add(tree);
                    }
                }
            }

            return newNode;
        }

        protected override async Task AddRootNoteAsync(bool isTask)
        {
            var newNote = CreateNote();
            var newNode = CreateTree(newNote);
            // The node reaches the root only if the editor reports Modified; a cancelled note's
            // node is disposed.
            if (newNode.Data is MinuteElementNoteViewModel noteVM && await CreateNoteAsync(noteVM) == MinuteElementEditionType.Modified)
            {
                RootNode.Add(newNode);
                NotifyItemAddedAtRootEnd();
            }
            else
            {
                newNode.Dispose();
            }
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            Subtitle = await _subSection.GetNameAsync();
            OnPropertyChanged(nameof(Subtitle));
            var site = await LazySerialization.GetAsync<SiteMinute>(_section.SiteMinuteId);
            // _minuteInfos has to be set here, before BuildTree runs, because CreateNote passes it
            // to every element view model.
            _minuteInfos = await LazySerialization.GetAsync<SiteMinuteInfos>(site.SiteMinuteInfosId);
            var section = _section;
            var subSection = _subSection;
            var structureChangesDto = await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(
                _section.IdRoot, _section.SiteMinuteId, _section.Id, _subSection.Id);
            _structureHelper = new MinuteStructureHelper(section, subSection, structureChangesDto);
            // The "Root" entry lists the top-level element ids in display order.
            if (_subSection.Structure.TryGetValue("Root", out var rootNodesIds))
            {
                foreach (var rootNodeId in rootNodesIds)
                {
                    var rootNode = _subSection.Elements.FirstOrDefault(elem => elem.Id == rootNodeId);
                    if (rootNode != null)
                    {
                        var rootTree = BuildTree(rootNode);
                        RootNode.Add(rootTree);
                    }
                }
            }

            // Ids are flattened from every list, root and child alike. An element that appears in
            // none of them, say "D" missing from all lists, is added as a single root node with no
            // children.
            var structureIds = _subSection.Structure.SelectMany(kvp => kvp.Value).ToList();
            var nonSaveRootNodes = _subSection.Elements.Where(elem => !structureIds.Contains(elem.Id));
            foreach (var nonSaveRootNode in nonSaveRootNodes)
            {
                var rootNode = BuildNode(nonSaveRootNode);
                if (rootNode != null)
                {
                    RootNode.Add(rootNode);
                }
            }

            // Handlers are attached only after the tree is built, so the adds made while loading
            // never reach them.
            var trees = RootNode.GetChildren(true).OfType<ITree>();
            foreach (var tree in trees)
            {
                tree.CollectionChanged += _treeCollectionChangedAfterInitHandler.Handler;
            }
            
            // The next draggable note is created only once loading has set _minuteInfos.
            _isLoaded = true;
            CreateNextNote();
        }

        protected override INode<MinuteElementViewModelBase> BuildNodeForClipboard(MinuteElementsClipboardItem clipboardItem, bool forTrash)
        {
            // An item is rebuilt only when its structure has exactly one root id; in every other
            // case, including a missing structure, it returns null.
            if (clipboardItem.Structure != null && clipboardItem.Structure.ContainsKey("Root") && clipboardItem.Structure["Root"].Count == 1)
            {
                var rootEl = clipboardItem.Elements.FirstOrDefault(elem => elem.Id == clipboardItem.Structure["Root"].First());
                if (rootEl != null)
                {
                    var root = BuildTree(rootEl, clipboardItem.Elements, clipboardItem.Structure);
                    return root;
                }
            }

            return null;
        }

        public override void CreateNextNote()
        {
            // Refreshes NoteToDrop with a newly built, unsaved note node that can be dragged into
            // the tree.
            NoteToDrop = CreateTree(CreateNote());
        }
    }
}
