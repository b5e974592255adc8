/*
 * Gives a legacy field view model access to the reserve it edits, by passing the reserve to the
 * base constructor.
 */
using BatMobile.Site.Reserve.Base;

using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public class ReserveLegacyFieldViewModel : LegacyFieldViewModel
    {
        /// <summary>
        /// Casts the base class's stored item back with `as`, so it is null whenever that item is
        /// not a ReserveModelBase.
        /// </summary>
        protected ReserveModelBase Reserve => _item as ReserveModelBase;

        public ReserveLegacyFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve) : base(field, site, reserve)
        { }
    }
}
