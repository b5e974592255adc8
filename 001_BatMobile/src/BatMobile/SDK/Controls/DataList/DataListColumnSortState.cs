/*
 * Sort state of a data list column: unsorted, ascending or descending.
 */
namespace BatMobile.SDK.Controls.DataList
{
    public enum DataListColumnSortState
    {
        None,
        Ascending,
        Descending
    }
}
