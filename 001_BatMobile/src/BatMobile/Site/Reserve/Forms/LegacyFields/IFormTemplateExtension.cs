/*
 * Keeps a template's enabled fields, dropping custom fields whose id is not among the nine known
 * legacy ids; non-custom fields always pass.
 */
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public static class IFormTemplateExtension
    {
        public static IEnumerable<IField> KnownEnabledFields(this IFormTemplate template)
        {
            return template.EnabledFields.Where(f => f is not CustomField || LegacyFieldIds.KnownFields.Contains(f.Id));
        }
    }
}
