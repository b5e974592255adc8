/*
 * Selects one of the two reserve kinds, OPR or GDC.
 */
namespace BatMobile.Database.Accessors
{
    public enum ReserveType
    {
        OPR,
        GDC
    }
}
