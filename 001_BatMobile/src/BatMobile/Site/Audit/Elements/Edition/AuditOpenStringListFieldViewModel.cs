/*
 * Open string list field for audit elements that fills its Options with suggestions saved for the
 * audit form template, looked up under the field's own Id.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
    using System.Linq;
    using System.Threading.Tasks;
    using SolbeRia.Forms.Core.Fields.Lists.Options;
    using SolbeRia.Forms.Core.Values;
    using SDK.Controls;
    using Site.Reserve.Forms.CoreFields;

    public class AuditOpenStringListFieldViewModel : OpenStringListFieldViewModel
    {
        /// <summary>
        /// Unlike the other audit field view models, this one reads the element from _formValues,
        /// not _item.
        /// </summary>
        protected AuditElementBase AuditElement => _formValues as AuditElementBase;

        public AuditOpenStringListFieldViewModel(IOptionsField<string> field, IFormValues formValues, SiteModel chantier) : base(field, formValues, chantier)
        {
        }

        public override async Task LoadVMAsync()
        {
            var suggestions = await _chantier.GetSuggestionsAsync();

            if (suggestions.GetAuditFormSuggestions(AuditElement.AuditFormTemplateId).TryGetValue(Id, out var values))
            {
                Options.AddRange(values.Select(v => new SimpleEmphasizableItem(v)));
            }

            // Base load runs last, after Options has been filled.
            await base.LoadVMAsync();
        }
    }
}
