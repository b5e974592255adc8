/*
 * Returns the entry assembly of the running app.
 */
using System.Reflection;

namespace BatMobile.SDK.Utils
{
    public interface IReflectionHelper
    {
        Assembly GetEntryAssembly();
    }
}
