/*
 * Classes database tables as either standard or demo-only.
 */
namespace BatMobile.Database
{
    public enum DatabaseTableType
    {
        Standard,
        DemoOnly
    }
}
