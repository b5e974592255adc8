/*
 * Supplies a base URL string through Get.
 */
namespace BatMobile.SDK.Utils
{
    public interface IBaseUrl
    {
        string Get();
    }
}
