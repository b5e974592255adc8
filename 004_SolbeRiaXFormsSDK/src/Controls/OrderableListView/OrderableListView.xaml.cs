using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.OrderableListView
{
    /// <summary>
    /// A listview you can order through drag'n'drop. 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderableListView : ExtendedScrollView
    {
        #region Constants

        /// <summary>
        /// Threshold in pixels from where we want to start scrolling down/up.
        /// </summary>
        private const int _scrollThreshold = 20;

        #endregion
        #region Attached properties

        /// <summary>
        /// Identify the ItemSource property.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(OrderableListView));

        /// <summary>
        /// Identify the ItemTemplate property.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(OrderableListView));

        /// <summary>
        /// Context of the currently dragged item.
        /// </summary>
        public static readonly BindableProperty DragContextProperty =
            BindableProperty.Create(nameof(DragContext), typeof(object), typeof(OrderableListView), defaultBindingMode: BindingMode.OneWayToSource);

        /// <summary>
        /// Drags default to DragMode.Simple.
        /// </summary>
        public static readonly BindableProperty DragModeProperty =
            BindableProperty.Create(nameof(DragMode), typeof(DragMode), typeof(OrderableListView), DragMode.Simple);

        #endregion
        #region Private fields

        /// <summary>
        /// Store the current position of the <see cref="DraggableView"/>.
        /// </summary>
        private Point? _dragPosition;

        /// <summary>
        /// Bindable property <see cref="DraggedViewHeight"/>.
        /// </summary>
        private double _draggedViewHeight;

        /// <summary>
        /// DraggedView.
        /// </summary>
        private DraggableView _draggedView;

        /// <summary>
        /// LifecycleEffect.
        /// </summary>
        private LifecycleEffect _lifecycleEffect;

        /// <summary>
        /// True while a ScrollDown or ScrollUp loop is running.
        /// </summary>
        private bool _isScrolling;

        #endregion
        #region Properties

        /// <summary>
        /// Template of an item in list.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Datasource to display.
        /// </summary>
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Mode of drag.
        /// </summary>
        public DragMode DragMode
        {
            get => (DragMode)GetValue(DragModeProperty);
            set => SetValue(DragModeProperty, value);
        }

        /// <summary>
        /// Height of the <see cref="DraggedView"/>.
        /// </summary>
        public double DraggedViewHeight
        {
            get
            {
                return _draggedViewHeight;
            }

            set
            {
                _draggedViewHeight = value;
                // The XAML binds the drop area's FinalHeight to this property, so the change must
                // be raised by hand.
                OnPropertyChanged(nameof(DraggedViewHeight));
            }
        }

        /// <summary>
        /// Current dragged element.
        /// </summary>
        public object DragContext
        {
            get => GetValue(DragContextProperty);
            set => SetValue(DragContextProperty, value);
        }

        /// <summary>
        /// Template of <see cref="_draggedView"/>.
        /// </summary>
        public ControlTemplate DraggedViewTemplate
        {
            get => _draggedView?.ControlTemplate;
        }

        /// <summary>
        /// Command executed when an item is dragged.
        /// </summary>
        public Command<Point> DragMovedCommand { get; set; }

        /// <summary>
        /// Command to drop the dragged element after a target.
        /// </summary>
        public Command<DroppableEffectArgs> DropAfterCommand { get; private set; }

        /// <summary>
        /// Command to drop the dragged element at the first position.
        /// </summary>
        public Command<DroppableEffectArgs> DropAtFirstCommand { get; private set; }

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public OrderableListView()
        {
            DragMovedCommand = new Command<Point>(DragMoved);
            DropAfterCommand = new Command<DroppableEffectArgs>(async (args) => await DropAfterAsync(args));
            DropAtFirstCommand = new Command<DroppableEffectArgs>(async (args) => await DropAtFirstAsync(args));
            // These are subscriptions to events on the DraggableView type, so drags of any
            // DraggableView reach this instance. The handlers are removed when the view unloads,
            // so the events stop referencing it.
            DraggableView.DragStarted += DraggableView_DragStarted;
            DraggableView.DragEnded += DraggableView_DragEnded;
            InitializeComponent();
            _lifecycleEffect = new LifecycleEffect();
            _lifecycleEffect.Unloaded += LifecycleEffect_Unloaded;
            Effects.Add(_lifecycleEffect);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Event release on view unloaded.
        /// </summary>
        /// <param name="sender">Emitter.</param>
        /// <param name="e">Arguments.</param>
        void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            DraggableView.DragStarted -= DraggableView_DragStarted;
            DraggableView.DragEnded -= DraggableView_DragEnded;
            // The handler removes itself, so the cleanup runs only once.
            _lifecycleEffect.Unloaded -= LifecycleEffect_Unloaded;
        }

        /// <summary>
        /// Called during dragging.
        /// </summary>
        /// <param name="location">Position of the dragged element.</param>
        private void DragMoved(Point location)
        {
            _dragPosition = location;

            if (_isScrolling)
                return;

            // Auto-scroll starts within 20 units of either edge. For example, with Bounds.Height
            // 600 and Y 590, 600 - 590 = 10 < 20, so the list scrolls down. The returned task is
            // not awaited, so DragMoved returns at once.
            if (Bounds.Height - location.Y < _scrollThreshold)
            {
                ScrollDown();
            }
            else if (location.Y < _scrollThreshold)
            {
                ScrollUp();
            }
        }

        /// <summary>
        /// Scroll down the list.
        /// </summary>
        /// <returns>asynchronous.</returns>
        private async Task ScrollDown()
        {
            // The condition re-reads _dragPosition on every step. The loop stops once the finger
            // leaves the edge band or DragEnded sets the position to null.
            _isScrolling = true;
            try
            {
                while (_dragPosition != null
                    && Bounds.Height - _dragPosition.Value.Y < _scrollThreshold)
                {
                    await base.ScrollToAsync(0, ScrollY + 1, false);
                    // _scrollThreshold is reused here as a delay of 20 ms. With 1 unit per step,
                    // scrolling runs at no more than about 50 units per second.
                    await Task.Delay(_scrollThreshold);
                }
            }
            finally
            {
                _isScrolling = false;
            }
        }

        /// <summary>
        /// Scroll up the list.
        /// </summary>
        /// <returns>asynchronous.</returns>
        private async Task ScrollUp()
        {
            _isScrolling = true;
            try
            {
                while (_dragPosition != null
                    && _dragPosition.Value.Y < _scrollThreshold)
                {
                    await base.ScrollToAsync(0, ScrollY - 1, false);
                    await Task.Delay(_scrollThreshold);
                }
            }
            finally
            {
                _isScrolling = false;
            }
        }

        private void DraggableView_DragEnded(object sender, DragChangedArgs e)
        {
            // _draggedView is set only when a DragStarted sender was a DraggableView, and Animate
            // dereferences it.
            if (_draggedView != null)
                _ = Animate(false); //no need to wait

            // Clearing the context resets the drop-area behaviors and the preview item that are
            // bound to it.
            DragContext = null;
            // Clearing the position is what ends any ScrollDown or ScrollUp loop still running.
            _dragPosition = null;
            // DraggedViewTemplate is computed from _draggedView, so bindings re-read it only when
            // this notification is raised.
            OnPropertyChanged(nameof(DraggedViewTemplate));
        }

        private async Task Animate(bool animateIn)
        {
            // Scale and fade run one after the other, for about 400 ms in total.
            await _draggedView.ScaleTo(animateIn ? 0.9 : 1, 200);
            await _draggedView.FadeTo(animateIn ? 0.4 : 1, 200);
        }

        private void DraggableView_DragStarted(object sender, DragChangedArgs e)
        {
            // The drop frame's inner ContentView has Padding "0,4", which adds 4 top and 4 bottom.
            // A 60-high item therefore opens a 68-high drop area.
            DraggedViewHeight = ((View)sender).Height + 8; //a margin is used to not have item grouped into another
            DragContext = e.DragContext;

            if (sender is DraggableView draggableView)
            {
                _draggedView = draggableView;
                OnPropertyChanged(nameof(DraggedViewTemplate));
                _ = Animate(true); //no need to wait
            }
        }

        /// <summary>
        /// Drop <paramref name="args"/> at first place.
        /// </summary>
        /// <param name="args">Args of droppable.</param>
        /// <returns>asynchronous.</returns>
        private async Task DropAtFirstAsync(DroppableEffectArgs args)
        {
            // A drop with no dragged context leaves the list unchanged.
            if (args.DragContext != null)
            {
                // Removing before inserting keeps the item from appearing twice in the list.
                ItemsSource.Remove(args.DragContext);
                await Task.Delay(5);
                ItemsSource.Insert(0, args.DragContext);
            }
        }

        /// <summary>
        /// Drop <paramref name="args"/> after the targeted item.
        /// </summary>
        /// <param name="args">Args of droppable.</param>
        /// <returns>asynchronous.</returns>
        private async Task DropAfterAsync(DroppableEffectArgs args)
        {
            if (args.DragContext != null)
            {
                ItemsSource.Remove(args.DragContext);
                // The index is looked up after the removal, so it refers to the shortened list.
                // For A,B,C,D, dropping A after C removes A to give B,C,D, finds C at 1, and
                // inserts at 2, giving B,C,A,D.
                var targetIndex = ItemsSource.IndexOf(args.DragParameter);

                // The item is inserted only when the target is still found in the list.
                if (targetIndex > -1)
                {
                    await Task.Delay(5);
                    ItemsSource.Insert(targetIndex + 1, args.DragContext);
                }
            }
        }
        #endregion
    }
}
