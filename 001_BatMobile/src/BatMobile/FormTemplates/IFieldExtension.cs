/*
 * Extension that flags a form field as legacy when it is a CustomField instance.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;

namespace BatMobile.FormTemplates
{
    public static class IFieldExtension
    {
        public static bool IsLegacy(this SolbeRia.Forms.Core.Fields.IField field)
        {
            return field is CustomField;
        }
    }
}
