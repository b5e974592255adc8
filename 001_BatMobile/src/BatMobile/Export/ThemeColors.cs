/*
 * Identifies the colour slots of an export theme by short codes.
 */
namespace BatMobile.Export
{
    public enum ThemeColors
    {
        A1,
        A2,
        A3,
        A4,
        A5,
        A6,
        TS1,
        TS2,
        TC1,
        TC2
    }
}
