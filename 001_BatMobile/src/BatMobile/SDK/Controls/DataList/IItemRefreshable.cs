/*
 * Item that signals refreshes through its ItemRefreshed event.
 */
using System;

namespace BatMobile.SDK.Controls.DataList
{
    public interface IItemRefreshable
    {
        event EventHandler ItemRefreshed;
    }
}
