/*
 * Shows one item of ItemsSource at a time, built through ItemTemplateSelector, and steps between
 * items on swipes. Changes to CurrentPosition, ItemsSource, the selector or the bound collection
 * all go through Populate. Populate appends the new view to container and, when the index changed,
 * slides the previous view out while the new one fades in. HandlePreviousContentAnimation then
 * waits and removes the older children, leaving only the newest view.
 */
using Nito.AsyncEx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.SDK.Controls.Carousel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteppedCarousel : ContentView
    {
        /// <summary>
        /// Static, so one lock is shared by every SteppedCarousel instance and serializes the
        /// wait-then-remove cleanup across overlapping transitions.
        /// </summary>
        private static readonly AsyncLock _removeMutex = new AsyncLock();

        /// <summary>
        /// Two-way by default, so swipe steps are written back to a bound source; the change
        /// callback passes old and new values so Populate can pick the slide direction.
        /// </summary>
        public static readonly BindableProperty CurrentPositionProperty =
            BindableProperty.Create(nameof(CurrentPosition), typeof(int), typeof(SteppedCarousel),
                propertyChanged: CurrentPositionChanged, defaultValue: 0, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create(nameof(ItemTemplateSelector), typeof(DataTemplateSelector), typeof(SteppedCarousel),
                propertyChanged: ItemTemplateSelectorHasChanged, defaultValue: null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(SteppedCarousel),
                propertyChanged: ItemSourceHasChanged, defaultValue: null);

        public static readonly BindableProperty IndicatorsVisibleProperty =
            BindableProperty.Create(nameof(IndicatorsVisible), typeof(bool), typeof(SteppedCarousel),
                defaultValue: true);

        public bool IndicatorsVisible { get => (bool) GetValue(IndicatorsVisibleProperty); set => SetValue(IndicatorsVisibleProperty, value); }

        public int CurrentPosition { get => (int) GetValue(CurrentPositionProperty); set => SetValue(CurrentPositionProperty, value); }
        public DataTemplateSelector ItemTemplateSelector { get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); set => SetValue(ItemTemplateSelectorProperty, value); }
        public IEnumerable<object> ItemsSource { get => (IEnumerable<object>)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Command<SwipeDirection> SwipCommand { get; private set; }

        public SteppedCarousel()
        {
            SwipCommand = new Command<SwipeDirection>(this.SwipeDirection);
            InitializeComponent();
        }

        private static void ItemTemplateSelectorHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel _carousel)
            {
                // Rebuilds at index 0 regardless of CurrentPosition; equal indexes mean no slide.
                _carousel.Populate(0, 0);
            }
        }

        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel _carousel)
            {
                // Moving the handler from the old collection to the new one keeps only the current
                // source's mutations refreshing the view.
                if (oldValue is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= _carousel.OnItemsSourceCollectionChanged;
                }

                if (newValue is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += _carousel.OnItemsSourceCollectionChanged;
                }

                // oldIndex defaults to 0 here: with CurrentPosition 2 and an existing view, 2
                // differs from 0 and the old view slides left.
                _carousel.Populate(_carousel.CurrentPosition);
            }
        }

        private static void CurrentPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel _carousel)
            {
                _carousel.Populate((int)newValue, (int)oldValue);
            }
        }

        private void SwipeDirection(SwipeDirection p)
        {
            // Right steps back only above 0; at 0 control falls through to the Left check, so a
            // value with both flags moves forward there.
            if ((p & BatMobile.SDK.Controls.SwipeDirection.Right) == BatMobile.SDK.Controls.SwipeDirection.Right && CurrentPosition > 0)
            {
                CurrentPosition -= 1;
            }
            else
            {
                if ((p & BatMobile.SDK.Controls.SwipeDirection.Left) == BatMobile.SDK.Controls.SwipeDirection.Left)
                {
                    // A null ItemsSource makes the lifted comparison false. With 3 items at
                    // position 2, 2 < 2 fails and the position stays.
                    if (CurrentPosition < (ItemsSource?.Count() - 1))
                    {
                        CurrentPosition += 1;
                    }
                }
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate(CurrentPosition, CurrentPosition);
        }

        private void Populate(int index = 0, int oldIndex = 0)
        {
            // If the source or selector is missing or index is past the end, nothing changes, so
            // an out-of-range CurrentPosition keeps the shown view.
            if (this.ItemsSource != null && this.ItemsSource.Count() > index && ItemTemplateSelector != null)
            {
                var _item = (View)ItemTemplateSelector.SelectTemplate(this.ItemsSource.ElementAt(index), container).CreateContent();

                _item.BindingContext = this.ItemsSource.ElementAt(index);

                container.Children.Add(_item);

                if (container.Children.Count > 1 && oldIndex != index)
                {
                    // With at least two children, Count - 2 is the view shown before the new one
                    // was appended.
                    View _removeView = container.Children[Math.Max(0, container.Children.Count - 2)];

                    List<Task> _animationList = new List<Task>();

                    _item.Opacity = 0;

                    // Going back (2 to 1) slides the old view right by the content width; going
                    // forward slides it left, over 250 ms.
                    _animationList.Add(_removeView.TranslateTo((index < oldIndex ? 1 : -1) * Content.Width, 0, 250));

                    HandlePreviousContentAnimation(_animationList);
                }
                else if (container.Children.Count > 1)
                {
                    // A same-index refresh replaces the item shown at once, with no slide.
                    HandlePreviousContentAnimation(new List<Task>());
                }

                // Only the slide path sets opacity to 0, so the 400 ms fade normally runs just for
                // index changes.
                if (_item.Opacity != 1)
                {
                    _item.FadeTo(1, 400);
                }
            }
        }

        private async Task HandlePreviousContentAnimation(List<Task> list)
        {
            using (await _removeMutex.LockAsync())
            {
                await Task.WhenAll(list);

                // All children but the last-added are copied first, so removals don't alter the
                // collection being iterated.
                var _newItemsContainer = container.Children.Except(new List<View>() { container.Children.Last() }).ToList();

                for (int i = 0; i < _newItemsContainer.Count; i++)
                {
                    var _item = _newItemsContainer[i];

                    (_item as DisposableView)?.Dispose();

                    container.Children.Remove(_item);

                    _item = null;
                }
            }
        }

        private void InteractiveStackLayout_SwipeChanged(object sender, SwipeEventArgs e)
        {
            // Casts the event's direction to this namespace's SwipeDirection and applies the same
            // step logic as SwipCommand.
            this.SwipeDirection((SwipeDirection)e.Direction);
        }

        public void Dispose()
        {
            // Disposes each DisposableView child but leaves them all in container.
            if (container != null)
            {
                foreach (View item in container.Children)
                {
                    (item as DisposableView)?.Dispose();
                }
            }
        }
    }
}
