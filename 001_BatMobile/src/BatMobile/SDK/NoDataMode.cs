/*
 * Kind of empty state: after a search, or when there is no data.
 */
namespace BatMobile.SDK
{
    public enum NoDataMode
    {
        Search,
        NoData
    }
}
