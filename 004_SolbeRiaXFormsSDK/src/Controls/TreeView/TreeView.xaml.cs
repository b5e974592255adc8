/*
 * A scrollable tree view whose nodes can be reordered by drag and drop. The constructor turns four
 * commands into calls to private handlers, subscribes to the DraggableView drag start and end
 * events, and attaches lifecycle, droppable and drag-handler effects. Drag start and end set
 * IsDragging and DragContext, which control ShowDropAreas. DragMoved records the pointer and
 * starts a step-by-step auto-scroll loop near the top or bottom edge. The drop commands move the
 * dragged INode into its target tree and raise ElementDropped.
 */
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TreeView : ExtendedScrollView
	{
		public event EventHandler ElementDropped;

		/// <summary>
		/// Width of the band at the top and bottom of the view's bounds where a drag starts
		/// auto-scroll; the scroll loops also use it as the delay in milliseconds between steps.
		/// </summary>
		const int _scrollThreshold = 20;
		private LifecycleEffect _lifecycleEffect;
		/// <summary>
		/// Last pointer location from DragMoved, or null once the drag ends; the scroll loops check
		/// it on every step, so they stop when the pointer leaves the band or the drag finishes.
		/// </summary>
		private Point? _dragPosition;
		private bool _isDragging;
		/// <summary>
		/// Set while a ScrollDown or ScrollUp loop runs, so DragMoved does not start a second loop
		/// at the same time.
		/// </summary>
		private bool _isAutoScrolling;

		public Func<object, double?> GetSkeletonLoaderHeightDelegate
		{
			get => (Func<object, double?>)GetValue(GetSkeletonLoaderHeightDelegateProperty);
			set => SetValue(GetSkeletonLoaderHeightDelegateProperty, value);
		}

		public Color ContainerHoverIndicatorColor
		{
			get => (Color)GetValue(ContainerHoverIndicatorColorProperty);
			set => SetValue(ContainerHoverIndicatorColorProperty, value);
		}

		public double DropAreasHeight
		{
			get => (double)GetValue(DropAreasHeightProperty);
			set => SetValue(DropAreasHeightProperty, value);
		}

		public double HoveredDropAreasHeight
		{
			get => (double)GetValue(HoveredDropAreasHeightProperty);
			set => SetValue(HoveredDropAreasHeightProperty, value);
		}

		public object DragContext
		{
			get => GetValue(DragContextProperty);
			set => SetValue(DragContextProperty, value);
		}

		public ControlTemplate DropZoneTemplate
		{
			get => (ControlTemplate)GetValue(DropZoneTemplateProperty);
			set => SetValue(DropZoneTemplateProperty, value);
		}

		public bool ShowDropAreasOnDragOnly
		{
			get => (bool)GetValue(ShowDropAreasOnDragOnlyProperty);
			set => SetValue(ShowDropAreasOnDragOnlyProperty, value);
		}

		/// <summary>
		/// Kept in a plain field, not a bindable property; the setter also announces ShowDropAreas
		/// because that value depends on this one.
		/// </summary>
		public bool IsDragging
		{
			get => _isDragging;
			set
			{
				_isDragging = value;
				OnPropertyChanged(nameof(IsDragging));
				OnPropertyChanged(nameof(ShowDropAreas));
			}
		}

		public Command<DroppableEffectArgs> DropAtFirstCommand { get; set; }
		public Command<DroppableEffectArgs> DropAfterNodeCommand { get; set; }
		public Command<ITree> SwitchTreeVisibilityCommand { get; set; }
		public Command<Point> DragMovedCommand { get; set; }

		public ITree RootNode
		{
			get { return (ITree)GetValue(RootNodeProperty); }
			set { SetValue(RootNodeProperty, value); }
		}

		public DataTemplateSelector ItemTemplateSelector
		{
			get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
			set { SetValue(ItemTemplateSelectorProperty, value); }
		}

		public bool CanDrag
		{
			get { return (bool)GetValue(CanDragProperty); }
			set { SetValue(CanDragProperty, value); }
		}

		public Color DropAreaColor
		{
			get { return (Color)GetValue(DropAreaColorProperty); }
			set { SetValue(DropAreaColorProperty, value); }
		}

		public Thickness InnerPadding
		{
			get { return (Thickness)GetValue(InnerPaddingProperty); }
			set { SetValue(InnerPaddingProperty, value); }
		}

		public DragMode DragMode
		{
			get { return (DragMode)GetValue(DragModeProperty); }
			set { SetValue(DragModeProperty, value); }
		}

		/// <summary>
		/// When ShowDropAreasOnDragOnly is true, drop areas show only while a drag is in progress;
		/// otherwise they follow CanDrag. For example, CanDrag true with DragOnly false shows them
		/// even when nothing is being dragged.
		/// </summary>
		public bool ShowDropAreas { get => ShowDropAreasOnDragOnly ? IsDragging : CanDrag; }

		public TreeView()
		{
			DropAtFirstCommand = new Command<DroppableEffectArgs>(DropAtFirst);
			DropAfterNodeCommand = new Command<DroppableEffectArgs>(DropAfterNode);
			SwitchTreeVisibilityCommand = new Command<ITree>(SwitchTreeVisibility);
			DragMovedCommand = new Command<Point>(DragMoved);

			DraggableView.DragStarted += DraggableView_DragStarted;
			DraggableView.DragEnded += DraggableView_DragEnded;
			InitializeComponent();

			_lifecycleEffect = new LifecycleEffect();
			_lifecycleEffect.Loaded += LifecycleEffect_Loaded;
			_lifecycleEffect.Unloaded += LifecycleEffect_Unloaded;

			Effects.Add(_lifecycleEffect);
			Effects.Add(new DroppableEffect());
			Effects.Add(new DragAndDropHandlerEffect());
		}

		/// <summary>
		/// ShowDropAreas has no stored value, so bindings learn of its change only through this
		/// notification.
		/// </summary>
		private static void OnShowDropAreasOnDragOnlyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is TreeView view)
				view.OnPropertyChanged(nameof(ShowDropAreas));
		}

		private static void OnCanDragChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is TreeView view)
				view.OnPropertyChanged(nameof(ShowDropAreas));
		}

		private void LifecycleEffect_Unloaded(object sender, EventArgs e)
		{
			DraggableView.DragStarted -= DraggableView_DragStarted;
			DraggableView.DragEnded -= DraggableView_DragEnded;

			if (RootNode is IDisposable removable)
				removable.Dispose();

			TemplatedControl.CancelCurrentBuilds();
		}

		private void LifecycleEffect_Loaded(object sender, EventArgs e)
		{
			// Removing the handlers before adding them leaves exactly one subscription each, even
			// though the constructor already subscribed and Loaded can fire again after Unloaded.
			DraggableView.DragStarted -= DraggableView_DragStarted;
			DraggableView.DragEnded -= DraggableView_DragEnded;
			DraggableView.DragStarted += DraggableView_DragStarted;
			DraggableView.DragEnded += DraggableView_DragEnded;
		}

		private void DragMoved(Point location)
		{
			_dragPosition = location;

			if (_isAutoScrolling)
				return;

			// With Bounds.Height 500, a pointer at Y 485 is 15 from the bottom, which is under 20,
			// so scrolling down starts; a pointer at Y 10 starts scrolling up. The task is
			// discarded so the loop runs while later moves keep updating _dragPosition.
			if ((Bounds.Height - location.Y) < _scrollThreshold)
				_ = ScrollDown();
			else if (location.Y < _scrollThreshold)
				_ = ScrollUp();
		}

		private async Task ScrollDown()
		{
			_isAutoScrolling = true;
			try
			{
				// Each pass scrolls one unit without animation and then waits 20 ms, which gives
				// about 50 units per second.
				while (_dragPosition.HasValue && (Bounds.Height - _dragPosition.Value.Y) < _scrollThreshold)
				{
					await base.ScrollToAsync(0, ScrollY + 1, false);
					await Task.Delay(_scrollThreshold);
				}
			}
			finally
			{
				// Resetting the flag in finally lets a later move start scrolling again even if a
				// scroll call throws.
				_isAutoScrolling = false;
			}
		}

		private async Task ScrollUp()
		{
			_isAutoScrolling = true;
			try
			{
				while (_dragPosition.HasValue && _dragPosition.Value.Y < _scrollThreshold)
				{
					await base.ScrollToAsync(0, ScrollY - 1, false);
					await Task.Delay(_scrollThreshold);
				}
			}
			finally
			{
				_isAutoScrolling = false;
			}
		}

		private void SwitchTreeVisibility(ITree tree)
		{
			tree.IsOpen = !tree.IsOpen;
		}

		private void DraggableView_DragEnded(object sender, DragChangedArgs e)
		{
			// Clearing _dragPosition makes any running scroll loop exit at its next check.
			IsDragging = false;
			DragContext = null;
			_dragPosition = null;
		}

		private void DraggableView_DragStarted(object sender, DragChangedArgs e)
		{
			IsDragging = true;
			DragContext = e.DragContext;
		}

		private void DropAtFirst(DroppableEffectArgs args)
		{
			// Only INode drag contexts are handled; anything else is ignored.
			if (args.DragContext is INode draggedElt)
			{
				if (args.DragParameter is ITree tree && tree.Accept(draggedElt))
				{
					// The node is detached from its old parent before it is inserted at index 0;
					// nothing changes if the target's Accept rejects it.
					draggedElt.Parent?.Remove(draggedElt);
					tree.Add(draggedElt, 0);
					ElementDropped?.Invoke(this, null);
				}
			}
		}

		private void DropAfterNode(DroppableEffectArgs args)
		{
			if (args.DragContext is INode draggedElt)
			{
				if (args.DragParameter is INode afterNode)
				{
					// Dropping a node after itself is ignored. The index is read after the
					// removal, so same-parent moves land correctly: in [A,B,C], dragging A after C
					// leaves [B,C], C is at 1, and A is inserted at 2, giving [B,C,A].
					if (afterNode != draggedElt && afterNode.Parent.Accept(draggedElt))
					{
						draggedElt.Parent?.Remove(draggedElt);
						int targetIndex = afterNode.Parent.IndexOf(afterNode);
						afterNode.Parent.Add(draggedElt, targetIndex + 1);
						ElementDropped?.Invoke(this, null);
					}
				}
			}
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Forces a layout pass each time the view becomes visible.
			if (propertyName == IsVisibleProperty.PropertyName && IsVisible)
			{
				ForceLayout();
			}
		}

		public async Task ScrollToBottomAsync()
		{
			// Scrolls only when the content is taller than the view. The target is the overflow
			// plus the bottom padding: content 1200, height 800 and padding 10 give 410.
			if (Content.Height > Height)
			{
				await ScrollToAsync(0, Content.Height - Height + Padding.Bottom, true);
			}
		}
	}
}
