/*
 * Binds the generic document action parameter to reserve models and forwards the given reserve
 * action items to its base constructor.
 */
using System.Collections.Generic;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Edition;

namespace BatMobile.Site.Reserve.Edition
{
    public class ReserveActionParameter : DocumentActionParameter<ReserveModelBase>
    {
        public ReserveActionParameter(IEnumerable<ReserveActionItem> reserveActions) : base(reserveActions)
        {
        }
    }
}
