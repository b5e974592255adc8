/*
 * Four-member enum with implicit values; Standard is zero and the default.
 */
namespace BatMobile.Skeleton.Settings.Documentation
{
    public enum DocumentationChoice
    {
        Standard,
        Subcontractor,
        Online,
        Webinars,
    }
}
