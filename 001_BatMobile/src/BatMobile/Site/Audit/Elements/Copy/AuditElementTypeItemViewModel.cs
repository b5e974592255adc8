/*
 * Wraps one audit form type as a bindable item, deriving its display name and icon from that type
 * on each read.
 */
using BatMobile.FormTemplates.Audit;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Audit.Elements.Copy
{
    public class AuditElementTypeItemViewModel : ObservableObject
    {
        /// <summary>
        /// Only the constructor assigns this, so the derived name and icon stay fixed for the
        /// item's lifetime.
        /// </summary>
        public AuditFormType Type { get; private set; }
        public string TypeName => Type.TypeToString();
        public string TypeIcon => Type.TypeToIcon();

        public AuditElementTypeItemViewModel(AuditFormType type)
        {
            Type = type;
        }
    }
}
