/*
 * Chooses the item template for a release-notes list: summary view models get SummaryTemplate, and
 * every other item, including null, falls back to ReleaseTemplate.
 */
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views
{
    public class ReleaseTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SummaryTemplate { get; set; }
        public DataTemplate ReleaseTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Subclasses of ReleaseSummaryViewModel also pass this type test.
            if (item is ReleaseSummaryViewModel)
                return SummaryTemplate;

            return ReleaseTemplate;
            
        }
    }
}
