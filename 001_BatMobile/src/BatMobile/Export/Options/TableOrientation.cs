/*
 * Lays out report tables either by columns or by lines.
 */
namespace BatMobile.Export.Options
{
    public enum TableOrientation
    {
        Columns,
        Lines
    }
}
