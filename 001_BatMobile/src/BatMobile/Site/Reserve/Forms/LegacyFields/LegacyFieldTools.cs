/*
 * Loads the current reserve form template asynchronously and reports whether the field with the
 * given legacy id is enabled on it.
 */
using BatMobile.Referentiel;
using SolbeRia.Forms.Core.Fields;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public static class LegacyFieldTools
    {
        public static async Task<bool> IsLegacyFieldEnabled(string legacyFieldId)
        {
            return (await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync()).IsFieldEnabled(legacyFieldId);
        }
    }
}
