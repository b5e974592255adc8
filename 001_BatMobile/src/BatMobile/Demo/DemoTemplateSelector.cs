/*
 * Chooses the data template for each demo page view model by its runtime type, from three
 * templates set from outside.
 */
using Xamarin.Forms;

namespace BatMobile.Demo
{
    public class DemoTemplateSelector : DataTemplateSelector
    {
        public DataTemplate InfosTemplate { get; set; }
        public DataTemplate IntroTemplate { get; set; }
        public DataTemplate FormTemplate { get; set; }

        /// <summary>
        /// Types are tested in this order, and any other item, including null, gets a null
        /// template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DemoIntroViewModel)
            {
                return IntroTemplate;
            }
            else if (item is DemoInfosViewModel)
            {
                return InfosTemplate;
            }
            else if (item is DemoFormViewModel)
            {
                return FormTemplate;
            }
            else
                return null;
        }
    }
}
