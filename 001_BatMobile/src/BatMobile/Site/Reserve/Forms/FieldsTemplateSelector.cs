/*
 * Chooses the view template for each form field view model by its runtime type, covering the
 * legacy field types and the core list and date field types. Each template property is assigned by
 * whoever declares the selector, and an unassigned one yields null for its type.
 */
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms
{
    public class FieldsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DateButoirTemplate { get; set; }
        public DataTemplate EntrepriseTemplate { get; set; }
        public DataTemplate EtapeTemplate { get; set; }
        public DataTemplate IntituleTemplate { get; set; }
        public DataTemplate LocalisationTemplate { get; set; }
        public DataTemplate LotTemplate { get; set; }
        public DataTemplate ObservationTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate PriorityTemplate { get; set; }
        public DataTemplate OpenStringListTemplate { get; set; }
        public DataTemplate MultipleStringListTemplate { get; set; }
        public DataTemplate StringListTemplate { get; set; }
        /// <summary>
        /// The type tests run top to bottom and the first match wins, so if one listed view model
        /// type derives from another, the test that comes first decides the template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DateButoirFieldViewModel)
            {
                return DateButoirTemplate;
            }
            else if (item is EntrepriseFieldViewModel)
            {
                return EntrepriseTemplate;
            }
            else if (item is EtapeFieldViewModel)
            {
                return EtapeTemplate;
            }
            else if (item is IntituleFieldViewModel)
            {
                return IntituleTemplate;
            }
            else if (item is LocalisationFieldViewModel)
            {
                return LocalisationTemplate;
            }
            else if (item is LotFieldViewModel)
            {
                return LotTemplate;
            }
            else if (item is ObservationFieldViewModel)
            {
                return ObservationTemplate;
            }
            else if (item is PriorityFieldViewModel)
            {
                return PriorityTemplate;
            }
            else if (item is StringListFieldViewModel)
            {
                return StringListTemplate;
            }
            else if (item is OpenStringListFieldViewModel)
            {
                return OpenStringListTemplate;
            }
            else if (item is MultipleStringListFieldViewModel)
            {
                return MultipleStringListTemplate;
            }
            else if (item is DateFieldViewModel)
            {
                return DateTemplate;
            }

            // Any other item, including null, gets no template.
            return null;
        }
    }
}
