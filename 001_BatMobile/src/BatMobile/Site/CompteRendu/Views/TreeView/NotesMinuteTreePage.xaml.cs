/*
 * Shows a tree of minute titles and notes with drag-and-drop, a clipboard view, a trash view and a
 * Gantt diagram, and links them to the view model. The constructor sets the row templates, records
 * the drag context of each drag, and subscribes to events of the view model and its GanttVM. Drops
 * on the tree reach the view model only when the dragged object is one of its three drop items.
 * IsPopping removes the subscriptions that the constructor added.
 */
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesMinuteTreePage : PageSkeleton
    {
        /// <summary>
        /// Set when a drag starts and cleared when it ends. TreeView_ElementDropped compares it by
        /// reference against the view model's drop items.
        /// </summary>
        object _dragContext;
        private WeakEventHandler<EventArgs> _itemAddedAtRootEndHandler;
        private WeakEventHandler<EventArgs> _requestRedrawHandler;
        private WeakEventHandler<SDK.Utils.DateEventArgs> _requestMoveToHandler;
        /// <summary>
        /// Binding entry point for skeleton row heights. Nodes that are neither titles nor notes
        /// get null.
        /// </summary>
        public Func<object, double?> GetSkeletonLoaderHeightDelegate => GetSkeletonLoaderHeight;

        public NotesMinuteTreePage (IPageSkeletonViewModel vm) : base (vm, false, true)
        {
            InitializeComponent ();
            // The rows of the tree, of its drop zones and of the clipboard and trash, from the page's template pieces.
            treeView.ItemTemplateSelector = new NotesMinuteDataTemplateSelector { TitleTemplate = new DataTemplate(LoadTitleDataTemplate), NoteTemplate = new DataTemplate(LoadNoteDataTemplate) };
            treeView.DropZoneTemplate = new ControlTemplate(LoadDropZoneDataTemplate);
            clipboardView.ClipboardItemsTemplateSelector = trashView.ClipboardItemsTemplateSelector =
                new NotesMinuteDataTemplateSelector { TitleTemplate = new DataTemplate(typeof(MinuteElementTitleView)), NoteTemplate = new DataTemplate(LoadPlainNoteDataTemplate) };

            // These two subscriptions are removed in IsPopping.
            DraggableView.DragStarted += DraggableView_DragStarted;
            DraggableView.DragEnded += DraggableView_DragEnded;
            // The wrappers are kept in fields so that IsPopping can remove the same Handler
            // delegates it added here.
            _itemAddedAtRootEndHandler = new WeakEventHandler<EventArgs>(OnItemAddedAtRootEnd);
            _requestRedrawHandler = new WeakEventHandler<EventArgs>(GanttVM_RequestRedraw);
            _requestMoveToHandler = new WeakEventHandler<SDK.Utils.DateEventArgs>(GanttVM_RequestMoveTo);
            // Only a NotesMinuteTreeViewModel gets the scroll and Gantt wiring. Any other view
            // model leaves these events unsubscribed.
            if (vm is NotesMinuteTreeViewModel viewModel)
            {
                viewModel.ItemAddedAtRootEnd += _itemAddedAtRootEndHandler.Handler;
                viewModel.GanttVM.RequestRedraw += _requestRedrawHandler.Handler;
                viewModel.GanttVM.RequestMoveTo += _requestMoveToHandler.Handler;
            }
        }

        async void OnItemAddedAtRootEnd(object sender, EventArgs e)
        {
            // Waits 10 ms before scrolling, so the scroll runs after the code that raised the
            // event has regained control.
            await Task.Delay(10);
            await treeView.ScrollToBottomAsync();
        }


        void DraggableView_DragStarted(object sender, DragChangedArgs e) => _dragContext = e.DragContext;

        void DraggableView_DragEnded(object sender, DragChangedArgs e) => _dragContext = null;

        void GanttVM_RequestRedraw(object sender, EventArgs e) => ganttDiagram.Refresh();

        void GanttVM_RequestMoveTo(object sender, SDK.Utils.DateEventArgs e) => ganttDiagram.MoveToDate(e.Date);

        async void TreeView_ElementDropped(object sender, EventArgs e)
        {
            // With no drag in progress, _dragContext is null and fails the INode test. A null drop
            // item therefore never lets the drop through.
            if (BindingContext is NotesMinuteTreeViewModel vm &&
                (_dragContext == vm.NoteToDrop || _dragContext == vm.TitleToDrop || _dragContext == vm.TaskToDrop) &&
                _dragContext is INode draggedNode)
            {
                await vm.HandleNewElementDroppedAsync(draggedNode);
            }
        }

        double? GetSkeletonLoaderHeight(object binding)
        {
            // For example, a title node returns 32, a note node returns 131.5, and any other
            // binding returns null.
            if (binding is INode<MinuteElementViewModelBase> node)
            {
                if (node.Data is MinuteElementTitleViewModel)
                    return 32;
                else if (node.Data is MinuteElementNoteViewModel)
                    return 131.5;
            }

            return null;
        }

        public override void IsPopping()
        {
            // Reaches the view model through BindingContext and removes the three handlers added
            // in the constructor.
            if (BindingContext is NotesMinuteTreeViewModel vm)
            {
                vm.ItemAddedAtRootEnd -= _itemAddedAtRootEndHandler.Handler;
                vm.GanttVM.RequestRedraw -= _requestRedrawHandler.Handler;
                vm.GanttVM.RequestMoveTo -= _requestMoveToHandler.Handler;
            }
            DraggableView.DragStarted -= DraggableView_DragStarted;
            DraggableView.DragEnded -= DraggableView_DragEnded;
            // The base call comes after every unsubscription.
            base.IsPopping();
        }
    }
}
