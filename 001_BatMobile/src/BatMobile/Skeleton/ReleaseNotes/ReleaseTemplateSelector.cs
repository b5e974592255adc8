using Xamarin.Forms;

namespace BatMobile.Skeleton.ReleaseNotes
{
    /// <summary>
    /// RNITemplateSelector.
    /// </summary>
    public class ReleaseTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the summary template.
        /// </summary>
        /// <value>The summary template.</value>
        public DataTemplate SummaryTemplate { get; set; }

        /// <summary>
        /// Gets or sets the RNI template.
        /// </summary>
        /// <value>The RNI template.</value>
        public DataTemplate ReleaseTemplate { get; set; }

        /// <summary>
        /// Implementation of on select template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A summary page is also a ReleaseViewModel, so this check must test the derived type.
            // Any other item, including null, falls through to ReleaseTemplate.
            if (item as ReleaseSummaryViewModel != null)
            {
                return SummaryTemplate;
            }
            return ReleaseTemplate;
        }
    }
}
