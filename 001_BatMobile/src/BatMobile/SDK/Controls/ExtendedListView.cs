/*
 * Extends ListView so that item taps and selection changes run bindable commands, and adds an
 * optional cap on measured height. Both constructors go through initEvent, which wraps the tap,
 * select and lifecycle handlers and attaches the tap and select handlers at once. It also adds a
 * LifecycleEffect whose Unloaded and Loaded events detach and reattach those handlers. OnMeasure
 * reads MaxHeight to clamp the size, and ForceRemeasure lets callers repeat that measurement after
 * changing data.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// If you want to use max height, all of the data need to be set before setting the height so invalidation can be done properly, else it will be clipped
    /// </summary>
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(ExtendedListView));
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(ExtendedListView));
        /// <summary>
        /// AnimationEnabled defaults to true and is not read anywhere in this class.
        /// </summary>
        public static readonly BindableProperty AnimationEnabledProperty = BindableProperty.Create(nameof(AnimationEnabled), typeof(bool), typeof(ExtendedListView), true);
        /// <summary>
        /// The default of -1 turns the cap off, and OnMeasure treats any value of 0 or less the
        /// same way.
        /// </summary>
        public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(ExtendedListView), -1D);

        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            // Invalidation happens only in this setter, so a value set through SetValue or a
            // binding changes MaxHeight without a new measure until ForceRemeasure or another
            // layout pass runs.
            set
            {
                SetValue(MaxHeightProperty, value);
                InvalidateMeasure();
            }
        }

        public bool AnimationEnabled
        {
            get => (bool)GetValue(AnimationEnabledProperty);
            set => SetValue(AnimationEnabledProperty, value);
        }

        public ICommand ItemSelectedCommand
        {
            get => (ICommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        /// <summary>
        /// The wrappers are kept in fields so that the Loaded and Unloaded handlers add and remove
        /// through the same objects that were attached at construction.
        /// </summary>
        private WeakEventHandler<ItemTappedEventArgs> _itemTappedHandler;//prevent memory leak
        private WeakEventHandler<SelectedItemChangedEventArgs> _itemSelectedHandler;
        private WeakEventHandler<EventArgs> _lifeCycleEffectUnloadedHandler;
        private WeakEventHandler<EventArgs> _lifeCycleEffectLoadedHandler;
        public ExtendedListView() : base()
        {
            initEvent();
        }

        /// <summary>
        /// Calling new ExtendedListView() with no arguments picks the parameterless constructor,
        /// because C# prefers an overload that needs no default arguments. Both constructors end in
        /// initEvent.
        /// </summary>
        public ExtendedListView(ListViewCachingStrategy cachingStrategy = ListViewCachingStrategy.RetainElement) : base(cachingStrategy)
        {
            initEvent();
        }

        /// <summary>
        /// Both constructors call this. The tap and select handlers are attached here and again on Loaded.
        /// </summary>
        private void initEvent()
        {
            _itemTappedHandler = new WeakEventHandler<ItemTappedEventArgs>(ExtendedListView_ItemTapped);
            _itemSelectedHandler = new WeakEventHandler<SelectedItemChangedEventArgs>(ExtendedListView_ItemSelected);
            _lifeCycleEffectUnloadedHandler = new WeakEventHandler<EventArgs>(LifecycleEffect_Unloaded);
            _lifeCycleEffectLoadedHandler = new WeakEventHandler<EventArgs>(LifecycleEffect_Loaded);

            ItemTapped += _itemTappedHandler.Handler;
            ItemSelected += _itemSelectedHandler.Handler;

            var lifeCycle = new LifecycleEffect();
            // On Unloaded the tap and select handlers are detached. On Loaded they are attached
            // again, so commands fire after the view is shown again.
            lifeCycle.Unloaded += _lifeCycleEffectUnloadedHandler.Handler;
            lifeCycle.Loaded += _lifeCycleEffectLoadedHandler.Handler;
            Effects.Add(lifeCycle);
        }

        private void ExtendedListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and that null is passed to the
            // command as its parameter.
            ItemSelectedCommand?.Execute(e.SelectedItem);
        }

        private void ExtendedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The command runs without a CanExecute check, and nothing runs when no command is
            // bound.
            ItemTappedCommand?.Execute(e.Item);
        }

        private void LifecycleEffect_Loaded(object sender, EventArgs e)
        {
            // Detaching first keeps a single subscription when Loaded follows the attach done in
            // the constructor; without it, each tap would run the command twice. Removing a
            // handler that is not attached does nothing.
            ItemTapped -= _itemTappedHandler.Handler;
            ItemSelected -= _itemSelectedHandler.Handler;
            ItemTapped += _itemTappedHandler.Handler;
            ItemSelected += _itemSelectedHandler.Handler;
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            ItemTapped -= _itemTappedHandler.Handler;
            ItemSelected -= _itemSelectedHandler.Handler;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var result = base.OnMeasure(widthConstraint, heightConstraint);
            var maxHeight = MaxHeight;
            if (maxHeight <= 0)
                return result;
            // Both the requested and the minimum heights are clamped, while the widths pass
            // through. With MaxHeight 300, a request of 500 and a minimum of 40 become a request
            // of 300 and a minimum of 40.
            return new SizeRequest(new Size(result.Request.Width, Math.Min(result.Request.Height, maxHeight)), new Size(result.Minimum.Width, Math.Min(result.Minimum.Height, maxHeight)));
        }

        public void ForceRemeasure()
        {
            // Gives public access to InvalidateMeasure for callers that change items after
            // MaxHeight is set, so the clamp is computed from the new content.
            InvalidateMeasure();
        }
    }
}
