/*
 * Adds the observations suggested for the audit form template to ListObservations on load, then
 * hands over to the base observation view model.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
    using SolbeRia.Forms.Core.Fields;
    using SolbeRia.Forms.Core.Values;
    using SDK.Controls;
    using Services;
    using Site.Reserve.Edition;
    using Site.Reserve.Forms.CoreFields;
    using Site.Reserve.Forms.LegacyFields.Observation;
    using System.Linq;
    using System.Threading.Tasks;

    public class AuditObservationFieldViewModel : ObservationFieldViewModel
    {
        /// <summary>
        /// Yields null when _item holds another type.
        /// </summary>
        protected AuditElementBase AuditElement => _item as AuditElementBase;

        public AuditObservationFieldViewModel(IField field, SiteModel site, IFormValues formValues) : base(field, site, formValues)
        {
        }

        public override async Task LoadVMAsync()
        {
            var suggestions = await _chantier.GetSuggestionsAsync();
            // The key "ObservationFieldId" selects this field's entries among the template's
            // suggestions; with no entry, the list keeps only what it already held.
            if (suggestions.GetAuditFormSuggestions(AuditElement.AuditFormTemplateId).TryGetValue("ObservationFieldId", out var values))
            {
                ListObservations.AddRange(values.Select(v => new SimpleEmphasizableItem(v)));
            }

            await base.LoadVMAsync();
        }
    }
}
