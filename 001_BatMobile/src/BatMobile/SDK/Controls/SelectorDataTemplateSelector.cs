/*
 * Passes each selection through a template factory: a fixed template goes to the factory as is,
 * while a nested selector first chooses a template for the item.
 */
using System;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class SelectorDataTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _template;
        private Func<DataTemplate, DataTemplate> _createTemplate;

        public SelectorDataTemplateSelector(DataTemplate specificTemplate, Func<DataTemplate, DataTemplate> createTemplate)
        {
            _template = specificTemplate;
            _createTemplate = createTemplate;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Example: if _template is a selector returning T for an item, the result is
            // _createTemplate(T); otherwise it is _createTemplate(_template).
            return _createTemplate(_template is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : _template);
        }
    }
}
