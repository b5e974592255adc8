/*
 * Picks a template from the Selector container's resources: SelectorItems groups use the
 * checkboxes key, and other items use the checkbox key.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class SelectorCheckboxDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            DataTemplate result = null;

            // The result is null when the container isn't a Selector or lacks that key.
            if (container is Selector selector && selector.Resources.TryGetValue(item is SelectorItems ? Selector.CheckboxesTemplateId : Selector.CheckboxTemplateId, out var template) )
            {
                result = template as DataTemplate;
            }

            return result;
        }
    }
}
