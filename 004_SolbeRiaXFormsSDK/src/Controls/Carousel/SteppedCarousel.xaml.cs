/*
 * Shows one item of ItemsSource at a time, built from ItemTemplateSelector, and steps between
 * items on swipes. Changes to CurrentPosition, ItemsSource, the selector or the bound collection
 * all go through Populate, which appends a new view to the container and, when the index changed,
 * slides the old view out while the new one fades in. HandlePreviousContentAnimation removes the
 * stale views afterwards; it runs unawaited under a lock so that overlapping steps clean up in
 * turn. Swipes from the command or the layout event only move CurrentPosition, and its change
 * callback then repopulates.
 */
#pragma warning disable RCS1213 // Remove unused member declaration.

using Nito.AsyncEx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "SolbeRia.XForms.SDK.Controls.Carousel")]

namespace SolbeRia.XForms.SDK.Controls.Carousel
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteppedCarousel : ContentView
    {
        /// <summary>
        /// Static, so one lock is shared by every SteppedCarousel instance; it makes each removal
        /// pass finish before the next one starts.
        /// </summary>
        static readonly AsyncLock _removeMutex = new AsyncLock();

        /// <summary>
        /// Two-way, so positions changed by swipes flow back to a bound source; every change calls
        /// Populate with the new and old value.
        /// </summary>
        public static readonly BindableProperty CurrentPositionProperty =
            BindableProperty.Create("CurrentPosition",
                                    typeof(int),
                                    typeof(SteppedCarousel),
                                    0,
                                    BindingMode.TwoWay,
                                    null,
                                    CurrentPositionChanged);
        public int CurrentPosition
        {
            get => (int)GetValue(CurrentPositionProperty);
            set => SetValue(CurrentPositionProperty, value);
        }
        public static readonly BindableProperty ItemTemplateSelectorProperty =
           BindableProperty.Create("ItemTemplateSelector",
                                   typeof(DataTemplateSelector),
                                   typeof(SteppedCarousel),
                                   null,
                                   BindingMode.OneWay,
                                   null,
                                   ItemTemplateSelectorHasChanged);

        public DataTemplateSelector ItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            set => SetValue(ItemTemplateSelectorProperty, value);
        }

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource",
                                    typeof(IEnumerable<object>),
                                    typeof(SteppedCarousel),
                                    null,
                                    BindingMode.OneWay,
                                    null,
                                    ItemSourceHasChanged);

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty IndicatorsVisibleProperty =
           BindableProperty.Create("IndicatorsVisible",
                                   typeof(bool),
                                   typeof(SteppedCarousel),
                                   true,
                                   BindingMode.OneWay,
                                   null,
                                   null);

        public bool IndicatorsVisible
        {
            get => (bool)GetValue(IndicatorsVisibleProperty);
            set => SetValue(IndicatorsVisibleProperty, value);
        }

        public Command<SwipeDirection> SwipCommand { get; private set; }

        public SteppedCarousel()
        {
            // The command and the layout's swipe event both end up in SwipeDirection.
            SwipCommand = new Command<SwipeDirection>(direction => SwipeDirection(direction));
            InitializeComponent();
        }


        private static void ItemTemplateSelectorHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel carousel)
            {
                // Always shows item 0, whatever CurrentPosition holds, and because the old and new
                // index are equal no slide plays.
                carousel.Populate(0, 0);
            }
        }

        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel carousel)
            {
                // Moving the handler from the old collection to the new one keeps the carousel
                // listening only to the collection it currently shows.
                if (oldValue is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= carousel.OnItemsSourceCollectionChanged;
                }

                if (newValue is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += carousel.OnItemsSourceCollectionChanged;
                }

                // Passing 0 as the old index means a CurrentPosition above 0 slides the old view
                // left, while a CurrentPosition of 0 replaces it at once.
                carousel.Populate(carousel.CurrentPosition, 0);
            }
        }

        private static void CurrentPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SteppedCarousel carousel)
            {
                carousel.Populate((int)newValue, (int)oldValue);
            }
        }

        private void SwipeDirection(SwipeDirection p)
        {
            // Right steps back and Left steps forward, kept within 0 to Count-1. With a null
            // ItemsSource the lifted comparison is false, so no step happens. Example: with 3
            // items at position 2, a Left swipe tests 2 < 2, which is false, and nothing changes.
            if (p.HasFlag(global::Xamarin.Forms.SwipeDirection.Right) && CurrentPosition > 0)
            {
                CurrentPosition--;
            }
            else if (p.HasFlag(global::Xamarin.Forms.SwipeDirection.Left) && CurrentPosition < (ItemsSource?.Count() - 1))
            {
                CurrentPosition++;
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This shows the current item again with no slide and leaves CurrentPosition unchanged.
            Populate(CurrentPosition, CurrentPosition);
        }

        private void Populate(int index = 0, int oldIndex = 0)
        {
            // With no source, no selector or an index past the end, nothing happens and the view
            // already shown stays.
            if (ItemsSource is not null
                && ItemsSource.Count() > index
                && ItemTemplateSelector is not null)
            {
                var content = (View)ItemTemplateSelector.SelectTemplate(ItemsSource.ElementAt(index),
                                                                                       container)
                                                                 .CreateContent();
                content.BindingContext = ItemsSource.ElementAt(index);

                // The new view is appended, so the last child is always the newest; earlier
                // children are removed later.
                container.Children.Add(content);


                if (container.Children.Count > 1 && oldIndex != index)
                {
                    // With more than one child this is the view just before the new one.
                    var previousContent = container.Children[Math.Max(0, container.Children.Count - 2)];


                    List<Task> list = new List<Task>();
                    content.Opacity = 0;
                    // Moving backwards (index < oldIndex) shifts the old view right by the control
                    // width, and moving forward shifts it left, over 250 ms. For example, going
                    // from 1 to 2 with a width of 400 moves the old view to x = -400.
                    list.Add(previousContent.TranslateTo(((index < oldIndex) ? 1 : -1) * Content.Width, 0, 250));

                    // Not awaited, so Populate goes on to fade in the new view while the old one
                    // slides.
                    HandlePreviousContentAnimation(list);
                }
                else if (container.Children.Count > 1)
                {
                    // A repeat of the same index replaces the item shown at once, with no slide.
                    HandlePreviousContentAnimation(new List<Task>());
                }

                // Only the slide path set the opacity to 0, so only that path fades the new view
                // in, over 400 ms.
                if (content.Opacity != 1)
                {
                    content.FadeTo(1, 400);
                }
            }
        }

        private async Task HandlePreviousContentAnimation(List<Task> list)
        {
            // Waits for any earlier removal pass to finish first.
            using (await _removeMutex.LockAsync())
            {
                await Task.WhenAll(list);

                // Evaluated after the animations end, so if another Populate appended a view in
                // the meantime, only that newest view survives and all others are removed.
                List<View> previous = container.Children.Except(new List<View>() { container.Children.Last() }).ToList();

                for (int i = 0; i < previous.Count; i++)
                {
                    View view = previous[i];
                    // Views that are DisposableView are disposed before they leave the container.
                    if (view is Utils.DisposableView disposableView)
                    {
                        disposableView.Dispose();
                    }
                    container.Children.Remove(view);
                    view = null;
                }
            }
        }

        void InteractiveStackLayout_SwipeChanged(object sender, Interactive.SwipeEventArgs e)
        {
            SwipeDirection(e.Direction);
        }

        /// <summary>
        /// Disposes the DisposableView children but leaves them in the container.
        /// </summary>
        public void Dispose()
        {
            if (container != null)
            {
                foreach (var child in container.Children)
                {
                    if (child is Utils.DisposableView disposableView)
                    {
                        disposableView.Dispose();
                    }
                }
            }
        }
    }
}
