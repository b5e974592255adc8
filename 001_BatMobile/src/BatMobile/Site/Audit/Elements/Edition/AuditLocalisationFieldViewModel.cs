/*
 * Location field view model for audit elements: on load it looks up the locations suggested for
 * the element's audit form template and adds them to ListLocalisations before the base load runs.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SDK.Controls;
    using Services;
    using Site.Reserve.Edition;
    using Site.Reserve.Forms.CoreFields;
    using Site.Reserve.Forms.LegacyFields.Localisation;
    using Suggestions;
    using SolbeRia.Forms.Core.Values;
    using SolbeRia.Forms.Core.Fields;

    public class AuditLocalisationFieldViewModel : LocalisationFieldViewModel
    {
        protected AuditElementBase AuditElement => _item as AuditElementBase;

        /// <summary>
        /// No audit element is passed to this constructor, so AuditElement depends on whatever
        /// _item already holds.
        /// </summary>
        public AuditLocalisationFieldViewModel(IField field, SiteModel site, IFormValues formValues) : base(field, site, formValues)
        {
        }

        public override async Task LoadVMAsync()
        {
            var suggestions = await _chantier.GetSuggestionsAsync();
            if (suggestions.GetAuditFormSuggestions(AuditElement.AuditFormTemplateId).TryGetValue("LocalisationFieldId", out var values))
            {
                ListLocalisations.AddRange(values.Select(v => new SimpleEmphasizableItem(v)));
            }

            // Base loading runs after the suggestions are added, so it sees the filled list.
            await base.LoadVMAsync();
        }
    }
}
