/*
 * Records an action on a reserve along with the positioned item it concerns and the OldPTCId and
 * OldPieceId values that were set before the change. The reserve, container id and action are
 * passed to the base action item.
 */
using System;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Skeleton.Edition;

namespace BatMobile.Site.GrillesCotation.ReserveGdc
{
    public class ReserveGdcActionItem : ReserveActionItem
    {
        public WeakReference<PositionnableItemModel> PoiReference { get; }
        public string OldPTCId { get; }
        public string OldPieceId { get; }

        public ReserveGdcActionItem(ReserveModelBase reserve, string containerId, PositionnableItemModel poi, string oldPTCId, string oldPieceId, DocumentAction action) : base(reserve, containerId, action)
        {
            // The weak reference means this action item does not keep the positioned item alive by
            // itself, so readers must use TryGetTarget and handle a collected target.
            PoiReference = new WeakReference<PositionnableItemModel>(poi);
            OldPTCId = oldPTCId;
            OldPieceId = oldPieceId;
        }
    }
}
