/*
 * Binds a document action and a container id to a ReserveModelBase by passing all three straight
 * to the generic DocumentActionItem base.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Edition;

namespace BatMobile.Site.Reserve.Edition
{
    public class ReserveActionItem : DocumentActionItem<ReserveModelBase>
    {
        public ReserveActionItem(ReserveModelBase reserve, string containerId, DocumentAction action) : base(reserve, containerId, action)
        {
        }
    }
}
