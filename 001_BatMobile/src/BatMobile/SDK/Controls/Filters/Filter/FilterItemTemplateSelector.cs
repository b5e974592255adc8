/*
 * Picks the item template for a filter list: date filter items get DateItemTemplate, and every
 * other item, including a null one, gets DefaultItemTemplate.
 */
using BatMobile.SDK.Controls.Filters;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Filters.Filter
{
    public class FilterItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultItemTemplate { get; set; }

        public DataTemplate DateItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case DateFilterItemViewModel _:
                    return DateItemTemplate;

                case FilterItemViewModel _:
                    return DefaultItemTemplate;
            }

            return DefaultItemTemplate;
        }
    }
}
