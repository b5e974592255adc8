/*
 * Combinable flags for overflow sides, for example Top|Left = 5.
 */
namespace BatMobile.SDK.Utils
{
    public enum OverflowPosition
    {
        None = 0,
        Top = 1 << 0,
        Bottom = 1 << 1,
        Left = 1 << 2,
        Right = 1 << 3
    }
}
