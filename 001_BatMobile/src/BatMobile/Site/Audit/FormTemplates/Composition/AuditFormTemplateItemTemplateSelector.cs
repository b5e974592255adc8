/*
 * Chooses how each composition tree item is drawn: group view models get GroupTemplate, and form
 * view models and any other item get FormTemplate.
 */
using BatMobile.Site.Audit.FormTemplates.Selection;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public class AuditFormTemplateItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FormTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }

        public AuditFormTemplateItemTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case AuditFormTemplateGroupItemViewModel _:
                    return GroupTemplate;
                case AuditFormTemplateFormItemViewModel _:
                    return FormTemplate;
            }

            // Fallback for any other item type, including null.
            return FormTemplate;
        }
    }
}
