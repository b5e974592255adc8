/*
 * Typed clone contract that returns T instead of object.
 */
namespace BatMobile.SDK.Utils
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
