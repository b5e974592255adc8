/*
 * Kind of resource to navigate to: support upload, support download, part navigation, or
 * undefined.
 */
namespace BatMobile.ResourceNavigation
{
    public enum ResourceType
    {
        SupportUpload,
        SupportDownload,
        PartNavigation,
        Undefined
    }
}
