/*
 * Compression setting for exports: none, default or level one.
 */
namespace BatMobile.Export.Options
{
    public enum Compression
    {
        None,
        Default,
        Level1
    }
}
