/*
 * Adds the site's reserve form suggestions for this field as options before the base view model
 * loads.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class ReserveOpenStringListFieldViewModel : OpenStringListFieldViewModel
    {
        public ReserveOpenStringListFieldViewModel(IOptionsField<string> field, IFormValues formValues, SiteModel chantier) : base(field, formValues, chantier)
        {
        }

        public override async Task LoadVMAsync()
        {
            // Keys must match the field's Id exactly and case-sensitively. Each matching entry
            // contributes all its texts, so duplicate texts are added more than once.
            var suggestions = (await _chantier.GetSuggestionsAsync()).ReserveFormsSuggestions.Where(s => string.Equals(s.Key, Id)).ToList();
            foreach (var suggestion in suggestions)
            {
                foreach (var suggestionText in suggestion.Value)
                {
                    Options.Add(new SimpleEmphasizableItem(suggestionText));
                }
            }
            await base.LoadVMAsync();
        }
    }
}
