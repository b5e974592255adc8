/*
 * Hosts a tree page for a view model and links drag-and-drop and scrolling between the page's
 * controls and that view model. Drag start and end events keep the current drag context in a
 * field, and a drop on the tree passes it to the view model only when it is the note the view
 * model is waiting for. When the view model reports an item added at the end of the root, the tree
 * scrolls to the bottom. Subscriptions are made in the constructor, renewed in OnAppearing and
 * removed in OnDisappearing.
 */
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PpspsMinuteTreePage : PageSkeleton
    {
        /// <summary>
        /// Context of the drag in progress, or null when no drag is under way.
        /// </summary>
        private object _dragContext;
        private WeakEventHandler<EventArgs> _itemAddedAtRootEndHandler;

        public Func<object, double?> GetSkeletonLoaderHeightDelegate => item => 63; // Non utilisé pour la TreeView

        /// <summary>
        /// Construction de la page
        /// </summary>
        public PpspsMinuteTreePage(IPageSkeletonViewModel vm) : base(vm, false, true)
        {
            InitializeComponent();

            DraggableView.DragStarted += DraggableView_DragStarted;
            DraggableView.DragEnded += DraggableView_DragEnded;

            // Subscribe to scroll event from ViewModel
            _itemAddedAtRootEndHandler = new WeakEventHandler<EventArgs>(OnItemAddedAtRootEnd);
            // Only this view model type raises the root-end event, so other view models get no
            // scroll handling.
            if (vm is PpspsTreeViewModel ppspsVm)
            {
                ppspsVm.ItemAddedAtRootEnd += _itemAddedAtRootEndHandler.Handler;
            }
        }

        private async void OnItemAddedAtRootEnd(object sender, EventArgs e)
        {
            // The 10 ms wait yields before scrolling, so the scroll runs after the code that
            // raised the event has gone on.
            await Task.Delay(10);
            await treeView.ScrollToBottomAsync();
        }

        private void DraggableView_DragStarted(object sender, DragChangedArgs e)
        {
            _dragContext = e.DragContext;
        }

        private void DraggableView_DragEnded(object sender, DragChangedArgs e)
        {
            _dragContext = null;
        }

        private async void TreeView_ElementDropped(object sender, EventArgs e)
        {
            INode draggedItem = null;
            PpspsTreeViewModel vm = BindingContext as PpspsTreeViewModel;

            // S'il y a un élément à déplacer
            if (vm != null && _dragContext == (object)vm.NoteToDrop && _dragContext is INode node)
            {
                draggedItem = node;
            }

            if (draggedItem != null)
            {
                await vm.HandleNewElementDroppedAsync(draggedItem);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Remove before adding so the handlers are never added twice.
            if (BindingContext is PpspsTreeViewModel vm)
            {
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
            // Unsubscribe from event to prevent memory leaks and double binding
            if (BindingContext is PpspsTreeViewModel vm)
            {
                vm.ItemAddedAtRootEnd -= _itemAddedAtRootEndHandler.Handler;
            }

            // Drag handlers are added again in OnAppearing, so the page tracks drags only while
            // it is shown.
            DraggableView.DragStarted -= DraggableView_DragStarted;
            DraggableView.DragEnded -= DraggableView_DragEnded;
            // The base call comes last, after every handler on this page has been removed.
            base.OnDisappearing();
        }
    }
}
