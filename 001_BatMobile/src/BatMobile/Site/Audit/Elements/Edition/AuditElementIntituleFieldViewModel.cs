/*
 * Title field view model for audit elements: on load it adds the titles suggested for the
 * element's audit form template to ListIntitules, then lets the base class finish loading.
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
    using Site.Reserve.Forms.LegacyFields.Intitule;
    using Site.Reserve.Forms.LegacyFields.Localisation;
    using Suggestions;
    using SolbeRia.Forms.Core.Values;
    using SolbeRia.Forms.Core.Fields;

    public class AuditElementIntituleFieldViewModel : IntituleFieldViewModel
    {
        /// <summary>
        /// Null when _item is not an AuditElementBase, because the as cast does not throw.
        /// </summary>
        protected AuditElementBase AuditElement => _item as AuditElementBase;

        public AuditElementIntituleFieldViewModel(IField field, SiteModel site, AuditElementBase auditElement) : base(field, site, auditElement)
        {
        }

        public override async Task LoadVMAsync()
        {
            var suggestions = await _chantier.GetSuggestionsAsync();
            // Suggestions are grouped per audit form template and then keyed by field name; if the
            // key is missing, nothing is added.
            if (suggestions.GetAuditFormSuggestions(AuditElement.AuditFormTemplateId).TryGetValue("IntituleFieldId", out var values))
            {
                ListIntitules.AddRange(values.Select(v => new SimpleEmphasizableItem(v)));
            }

            await base.LoadVMAsync();
        }
    }
}
