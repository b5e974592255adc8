/*
 * Paper size for exports, either A4 or A3.
 */
namespace BatMobile.Export.Options
{
    public enum Format
    {
        A4,
        A3
    }
}
