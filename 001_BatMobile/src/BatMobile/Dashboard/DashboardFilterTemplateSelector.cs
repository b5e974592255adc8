/*
 * Picks the data template for each dashboard filter item by the item's runtime view-model type, so
 * one list can show string and date filters with different layouts, using the two template
 * properties set on the selector.
 */
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
    class DashboardFilterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringFilterTemplate { get; set; }

        public DataTemplate DateFilterTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DashboardStringFilterViewModel)
            {
                return StringFilterTemplate;
            }
            else if (item is DashboardDateFilterViewModel) 
            {
                return DateFilterTemplate;
            }

            // Any other item type, including null, gets no template from this selector.
            return null;
        }
    }
}
