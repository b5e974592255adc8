// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: a Xamarin.Forms ListView with the bindable
// properties the pages set (items, column template, column minimum width). Each item of FlowItemsSource is a row
// whose view FlowColumnTemplate (or the template it selects) makes, bound to the item. No platform renderer is
// rebuilt here, so the items are not laid out in columns: one item a row.
using System.Collections;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView),
            propertyChanged: (b, o, n) => ((FlowListView)b).ItemsSource = (IList)n);

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView),
            propertyChanged: (b, o, n) => ((FlowListView)b).ItemTemplate = new DataTemplate(() => new FlowCell((FlowListView)b)));

        public static readonly BindableProperty FlowColumnMinWidthProperty = BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d);

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public double FlowColumnMinWidth
        {
            get => (double)GetValue(FlowColumnMinWidthProperty);
            set => SetValue(FlowColumnMinWidthProperty, value);
        }

        /// <summary>A row: the view that FlowColumnTemplate makes for its item.</summary>
        private sealed class FlowCell : ViewCell
        {
            private readonly FlowListView _list;

            public FlowCell(FlowListView list) => _list = list;

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var template = _list.FlowColumnTemplate is DataTemplateSelector selector ? selector.SelectTemplate(BindingContext, _list) : _list.FlowColumnTemplate;
                View = BindingContext == null ? null : template?.CreateContent() as View;
            }
        }
    }
}
