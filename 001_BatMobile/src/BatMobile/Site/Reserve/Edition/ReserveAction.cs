/*
 * Each value is a distinct bit, so edits can be combined; for example, Modified|AddNext is 0x12.
 */
using System;

namespace BatMobile.Site.Reserve.Edition
{
    [Flags]
    public enum ReserveAction
    {
        None = 0x00,
        Cancelled = 0x01,
        Modified = 0x02,
        Added = 4,
        Deleted = 0x08,
        AddNext = 0x10,
        RefreshNext = 0x20,
        RefreshPendingArrows = 0x40
    }
}
