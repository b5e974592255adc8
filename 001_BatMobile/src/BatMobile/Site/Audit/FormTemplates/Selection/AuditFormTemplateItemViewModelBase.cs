/*
 * Common base for the group and form nodes of the template selection tree, giving identity, label,
 * kind, visibility and parent lookup by group id.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Audit.FormTemplates.Selection
{
    public abstract class AuditFormTemplateItemViewModelBase : ObservableObject
    {
        public abstract string Id { get; }
        public abstract string LabelToDisplay { get; }
        public abstract SelectionItemType ItemType { get; }
        public abstract bool IsVisible { get; set; }
        public abstract bool IsRootElement();

        public abstract bool IsChildrenOf(string groupId);
    }
}
