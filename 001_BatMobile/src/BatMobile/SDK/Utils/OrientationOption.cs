/*
 * Choice between the main and the secondary orientation.
 */
namespace BatMobile.SDK.Utils
{
    public enum OrientationOption
    {
        Main,
        Secondary,
    }
}
