/*
 * Extends ListView so that taps and selections run bindable commands with the tapped or selected
 * item, and so that a positive MaxHeight caps the height it asks for in layout. Both constructors
 * subscribe the event forwarders and attach a LifecycleEffect, whose Unloaded and Loaded events
 * detach and reattach them. ItemsSource is exposed through ISeparatable.
 */
using System;
using System.Collections;
using System.Windows.Input;
using SolbeRia.XForms.SDK.Converters;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls
{
    public class ExtendedListView : ListView, ISeparatable
    {
        /// <summary>
        /// The wrappers are built once in initEvent and kept, so the lifecycle handlers can later
        /// remove and re-add the same Handler delegates.
        /// </summary>
        private WeakEventHandler<ItemTappedEventArgs> _itemTappedHandler;
        private WeakEventHandler<SelectedItemChangedEventArgs> _itemSelectedHandler;
        private WeakEventHandler<EventArgs> _lifeCycleEffectUnloadedHandler;
        private WeakEventHandler<EventArgs> _lifeCycleEffectLoadedHandler;

        /// <summary>
        /// Setting this in code also invalidates the measure, so OnMeasure applies the new cap. A
        /// binding updates the value through SetValue without running this setter, and
        /// ForceRemeasure covers that case.
        /// </summary>
        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set
            {
                SetValue(MaxHeightProperty, value);
                InvalidateMeasure();
            }
        }

        public bool AnimationEnabled
        {
            get { return (bool)GetValue(AnimationEnabledProperty); }
            set { SetValue(AnimationEnabledProperty, value); }
        }

        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(
            nameof(ItemSelectedCommand), typeof(ICommand), typeof(ExtendedListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
            nameof(ItemTappedCommand), typeof(ICommand), typeof(ExtendedListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty AnimationEnabledProperty =
            BindableProperty.Create(nameof(AnimationEnabled), typeof(bool), typeof(ExtendedListView), true, BindingMode.TwoWay);

        public static readonly BindableProperty MaxHeightProperty =
            BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(ExtendedListView), -1d, BindingMode.TwoWay);

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public ExtendedListView()
        {
            initEvent();
        }

        /// <summary>
        /// Each constructor calls initEvent once, so every instance gets one subscription per event
        /// and one LifecycleEffect.
        /// </summary>
        public ExtendedListView(ListViewCachingStrategy cachingStrategy = ListViewCachingStrategy.RetainElement)
            : base(cachingStrategy)
        {
            initEvent();
        }

        private void initEvent()
        {
            // Handlers are held weakly, detached when the LifecycleEffect reports Unloaded and
            // attached again on Loaded, since ListView has no unload event of its own.
            _itemTappedHandler = new WeakEventHandler<ItemTappedEventArgs>(ExtendedListView_ItemTapped);
            _itemSelectedHandler = new WeakEventHandler<SelectedItemChangedEventArgs>(ExtendedListView_ItemSelected);
            _lifeCycleEffectUnloadedHandler = new WeakEventHandler<EventArgs>(LifecycleEffect_Unloaded);
            _lifeCycleEffectLoadedHandler = new WeakEventHandler<EventArgs>(LifecycleEffect_Loaded);

            ItemTapped += _itemTappedHandler.Handler;
            ItemSelected += _itemSelectedHandler.Handler;

            // Tried to implement a unsubscribe mechanism with Xamarin.CommunityToolkit.Effects
            // since Xamarin.Forms.ListView does not have Unloaded or Disappeared event.
            var effect = new LifecycleEffect();
            effect.Unloaded += _lifeCycleEffectUnloadedHandler.Handler;
            effect.Loaded += _lifeCycleEffectLoadedHandler.Handler;
            Effects.Add(effect);
        }

        private void ExtendedListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, and the command then
            // receives that null. With no command bound, nothing runs.
            ItemSelectedCommand?.Execute(e.SelectedItem);
        }

        private void ExtendedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemTappedCommand?.Execute(e.Item);
        }

        private void LifecycleEffect_Loaded(object sender, EventArgs e)
        {
            // Removing before adding keeps a single subscription. The constructor has already
            // attached the handlers, so adding again on the first Loaded would otherwise make each
            // tap run the command twice.
            ItemTapped -= _itemTappedHandler.Handler;
            ItemSelected -= _itemSelectedHandler.Handler;
            ItemTapped += _itemTappedHandler.Handler;
            ItemSelected += _itemSelectedHandler.Handler;
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            // After this runs, taps and selections no longer reach the commands until Loaded.
            ItemTapped -= _itemTappedHandler.Handler;
            ItemSelected -= _itemSelectedHandler.Handler;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // With MaxHeight 200, a base request of 320x500 with minimum 40x40 becomes a request
            // of 320x200 with minimum 40x40. Only heights are clamped; widths pass through.
            var baseSizeRequest = base.OnMeasure(widthConstraint, heightConstraint);

            var maxHeight = MaxHeight;

            // Zero and negative values, including the default -1, leave the base size unchanged.
            if (maxHeight <= 0)
                return baseSizeRequest;

            return new SizeRequest(new Size(baseSizeRequest.Request.Width, Math.Min(baseSizeRequest.Request.Height, maxHeight)),
                new Size(baseSizeRequest.Minimum.Width, Math.Min(baseSizeRequest.Minimum.Height, maxHeight)));
        }

        /// <summary>
        /// Lets callers request a new layout pass, for example after MaxHeight changes through a
        /// binding.
        /// </summary>
        public void ForceRemeasure()
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Returns whatever ItemsSource currently holds, which is null until a source is assigned.
        /// </summary>
        public IEnumerable GetSeparatableItems()
        {
            return ItemsSource;
        }
    }
}
