/*
 * Copies the state of a given T into the implementer.
 */
namespace BatMobile.SDK.Utils
{
    public interface ICopyable<T>
    {
        void Copy(T toBeCopied);
    }
}
