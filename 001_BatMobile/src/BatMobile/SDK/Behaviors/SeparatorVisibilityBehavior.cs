/*
 * Shows the attached view only when Item is not the last entry of Source, as a separator between
 * rows would need. Visibility is recomputed when the behavior attaches, when Item or Source
 * changes, and whenever a Source that raises collection-change notifications is modified. Each
 * recompute is skipped until Source, Item and the attached view are all set.
 */
using SolbeRia.XForms.SDK.Animations;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.SDK.Behaviors
{
    public class SeparatorVisibilityBehavior : Behavior<View>
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(System.Collections.IEnumerable), typeof(SeparatorVisibilityBehavior), null, BindingMode.OneWay, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create(nameof(Item), typeof(object), typeof(SeparatorVisibilityBehavior), null, BindingMode.OneWay, propertyChanged: OnItemChanged);

        /// <summary>
        /// The view this behavior is attached to; it stays null until OnAttachedTo sets it.
        /// </summary>
        private VisualElement _visualElement;

        public System.Collections.IEnumerable Source
        {
            get { return (System.Collections.IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as SeparatorVisibilityBehavior;
            if (behavior != null)
            {
                behavior.ComputeSeparatorVisiblity();
            }
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a new Source that raises change notifications triggers a recompute here. A
            // plain list leaves visibility as it was until Item changes or the behavior attaches.
            System.Collections.Specialized.INotifyCollectionChanged collection = newValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (collection != null && bindable is SeparatorVisibilityBehavior behavior)
            {
                collection.CollectionChanged += behavior.SourceCollectionChanged;
                behavior.ComputeSeparatorVisiblity();
            }
        }

        void SourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ComputeSeparatorVisiblity();
        }

        private void ComputeSeparatorVisiblity()
        {
            if (Source != null && Item != null && _visualElement != null)
            {
                // Source is copied into a list on every call, so each collection change costs a
                // full pass over it.
                var collection = Source.Cast<object>().ToList();
                // The != test on object compares references, so Item must be the very same
                // instance as the last entry. For example, with rows A, B and C the separator
                // shows under A and B and is hidden under C. An empty Source hides it.
                _visualElement.IsVisible = collection.Any() && collection.Last() != Item;
            }
        }


        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // The view must be stored before computing; otherwise the null check in
            // ComputeSeparatorVisiblity would skip this first pass.
            _visualElement = bindable;
            ComputeSeparatorVisiblity();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unhooks only from the Source that is current at detach time.
            if (Source is System.Collections.Specialized.INotifyCollectionChanged collection)
            {
                collection.CollectionChanged -= SourceCollectionChanged;
            }
        }
    }
}
