/*
 * Picks the data template for a legacy field view model from its runtime type, returning the
 * template assigned to the matching property.
 */
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public class LegacyFieldsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template property is null unless set where the selector is created, and its view
        /// model type then gets a null template.
        /// </summary>
        public DataTemplate DateButoirTemplate { get; set; }
        public DataTemplate EntrepriseTemplate { get; set; }
        public DataTemplate EtapeTemplate { get; set; }
        public DataTemplate IntituleTemplate { get; set; }
        public DataTemplate LocalisationTemplate { get; set; }
        public DataTemplate LotTemplate { get; set; }
        public DataTemplate ObservationTemplate { get; set; }
        public DataTemplate PriorityTemplate { get; set; }

        /// <summary>
        /// Matching is by type pattern, so a subclass of one of these view models gets that view
        /// model's template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case DateButoirFieldViewModel:
                    return DateButoirTemplate;
                case EntrepriseFieldViewModel:
                    return EntrepriseTemplate;
                case EtapeFieldViewModel:
                    return EtapeTemplate;
                case IntituleFieldViewModel:
                    return IntituleTemplate;
                case LocalisationFieldViewModel:
                    return LocalisationTemplate;
                case LotFieldViewModel:
                    return LotTemplate;
                case ObservationFieldViewModel:
                    return ObservationTemplate;
                case PriorityFieldViewModel:
                    return PriorityTemplate;
                // Any other item, null included, gets no template; only the eight editable legacy
                // fields above have a case, so appointment and fixed fields have none here.
                default:
                    return null;
            }
        }
    }
}
