/*
 * Sets up a tree page and connects its drag-and-drop and scrolling to the view model. The tree's
 * rows and drop zones, and the clipboard and trash items, are built from the page's templates.
 * Drag start and end events record what is being dragged. A drop on the tree compares that against
 * the view model's pending note and title before passing the node on. The constructor subscribes
 * the handlers, re-subscribes them on appearing and removes them on disappearing, so each stays
 * attached at most once while the page is shown.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntemperiesMinuteTreePage : PageSkeleton
    {
        /// <summary>
        /// Holds the drag in progress, set when a drag starts and cleared when it ends; null when
        /// nothing is being dragged.
        /// </summary>
        object _dragContext;
        /// <summary>
        /// Kept in a field so the same handler instance can later be removed and re-added.
        /// </summary>
        WeakEventHandler<EventArgs> _itemAddedAtRootEndHandler;

        /// <summary>
        /// Every item gets a fixed placeholder height of 74, whatever its content.
        /// </summary>
        public Func<object, double?> GetSkeletonLoaderHeightDelegate =>
            (item) =>
            {
                return 74;
            };

        public IntemperiesMinuteTreePage(IPageSkeletonViewModel vm)
            : base(vm)
        {
            InitializeComponent();
            // The rows of the tree (groups and editable entries), of its drop zones and of the clipboard and trash,
            // from the page's template pieces.
            treeView.ItemTemplateSelector = new NotesMinuteDataTemplateSelector { TitleTemplate = MinuteIntemperiesGroupTemplate(), NoteTemplate = MinuteTextEditionTemplate() };
            treeView.DropZoneTemplate = new ControlTemplate(() => AddMinuteTemplate().CreateContent());
            clipboardView.ClipboardItemsTemplateSelector = trashView.ClipboardItemsTemplateSelector =
                new NotesMinuteDataTemplateSelector { TitleTemplate = MinuteIntemperiesGroupTemplate(), NoteTemplate = MinuteIntemperiesTemplate() };

            DraggableView.DragStarted += DraggableView_DragStarted;
            DraggableView.DragEnded += DraggableView_DragEnded;

            _itemAddedAtRootEndHandler = new WeakEventHandler<EventArgs>(OnItemAddedAtRootEnd);
            // Only a view model of this type raises the root-end event; any other one gets no
            // scroll handler.
            if (vm is IntemperiesMinuteTreeViewModel viewModel)
            {
                viewModel.ItemAddedAtRootEnd += _itemAddedAtRootEndHandler.Handler;
            }
        }

        async void OnItemAddedAtRootEnd(object sender, EventArgs e)
        {
            // The scroll waits 10 ms instead of running inside the event call.
            await Task.Delay(10);
            await treeView.ScrollToBottomAsync();
        }

        void DraggableView_DragStarted(object sender, DragChangedArgs e)
        {
            _dragContext = e.DragContext;
        }

        void DraggableView_DragEnded(object sender, DragChangedArgs e)
        {
            _dragContext = null;
        }

        async void TreeView_ElementDropped(object sender, EventArgs e)
        {
            if (BindingContext is IntemperiesMinuteTreeViewModel vm)
            {
                // A reference comparison, so only the view model's own pending note or title is
                // handled; any other dragged object is ignored here.
                if (_dragContext == vm.NoteToDrop || _dragContext == vm.TitleToDrop)
                {
                    if (_dragContext is INode draggedNode)
                    {
                        await vm.HandleNewElementDroppedAsync(draggedNode);
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is IntemperiesMinuteTreeViewModel vm)
            {
                // Removing before adding keeps a single subscription even when the constructor
                // already added it or the page appears again.
                vm.ItemAddedAtRootEnd -= _itemAddedAtRootEndHandler.Handler;
                vm.ItemAddedAtRootEnd += _itemAddedAtRootEndHandler.Handler;
            }

            DraggableView.DragStarted -= DraggableView_DragStarted;
            DraggableView.DragStarted += DraggableView_DragStarted;
            DraggableView.DragEnded -= DraggableView_DragEnded;
            DraggableView.DragEnded += DraggableView_DragEnded;
        }

        protected override void OnDisappearing()
        {
            if (BindingContext is IntemperiesMinuteTreeViewModel vm)
            {
                vm.ItemAddedAtRootEnd -= _itemAddedAtRootEndHandler.Handler;
            }

            DraggableView.DragStarted -= DraggableView_DragStarted;
            DraggableView.DragEnded -= DraggableView_DragEnded;

            // The base call comes only after every handler has been detached.
            base.OnDisappearing();
        }
    }
}
