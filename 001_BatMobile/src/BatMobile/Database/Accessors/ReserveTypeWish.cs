/*
 * Requested reserve kind, either OPR or GDC, with ALL asking for both.
 */
namespace BatMobile.Database.Accessors
{
    public enum ReserveTypeWish
    {
        OPR,
        GDC,
        ALL
    }
}
