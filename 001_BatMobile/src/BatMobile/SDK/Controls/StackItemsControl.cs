/*
 * Renders an items source into a stack layout by building one view per item from a data template
 * and binding each view to its item. Changing either the template or the source rebuilds all
 * children. When the source raises collection-change events, every change also triggers a full
 * rebuild rather than an incremental update. The control keeps its event subscription in step with
 * the current source when the source is replaced.
 */
namespace BatMobile.SDK.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using SolbeRia.XForms.SDK.Converters;
    using Xamarin.Forms;

    public class StackItemsControl : StackLayout, ISeparatable
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create
            (
                "ItemTemplate",
                typeof(DataTemplate),
                typeof(StackItemsControl),
                default(DataTemplate),
                BindingMode.OneWay,
                null,
                ItemTemplateHasChanged
            );

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create
            (
                "ItemsSource",
                typeof(IEnumerable),
                typeof(StackItemsControl),
                default(IEnumerable),
                BindingMode.OneWay,
                null,
                ItemSourceHasChanged
            );

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void ItemTemplateHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is StackItemsControl control)
            {
                control.Populate();
            }
        }

        /// <summary>
        /// Unsubscribes from the outgoing collection before subscribing to the incoming one, so a
        /// replaced source no longer drives rebuilds of this control.
        /// </summary>
        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is StackItemsControl control)
            {
                if (oldValue != null)
                {
                    if (oldValue is INotifyCollectionChanged observable)
                    {
                        observable.CollectionChanged -= control.OnCollectionChanged;
                    }
                }

                if (newValue != null)
                {
                    if (newValue is INotifyCollectionChanged observable)
                    {
                        observable.CollectionChanged += control.OnCollectionChanged;
                    }
                }

                control.Populate();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        /// <summary>
        /// Children are cleared before the null checks, so a missing source or template leaves the
        /// layout empty instead of showing stale views.
        /// </summary>
        private void Populate()
        {
            var control = this;
            Children.Clear();

            if (control.ItemsSource == null)
            {
                return;
            }

            if (control.ItemTemplate == null)
            {
                return;
            }

            foreach (var item in control.ItemsSource)
            {
                var template = control.ItemTemplate;
                // A selector is resolved per item, so items of different kinds can get different
                // templates; the container argument is passed as null.
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, null);
                }

                var content = template.CreateContent();

                // A template may produce either a plain view or a cell, and a cell is unwrapped to
                // its inner view. Anything else throws, which stops population and leaves the
                // children added so far in place.
                if (!(content is View) && !(content is ViewCell))
                {
                    throw new Exception("Invalid visual object content");
                }

                var view = content is View xView ? xView : ((ViewCell)content).View;

                view.BindingContext = item;

                Children.Add(view);
            }
        }

        /// <summary>
        /// Exposes the bound source itself as the items to separate, not the generated child views.
        /// </summary>
        public IEnumerable GetSeparatableItems() => this.ItemsSource;
    }
}
