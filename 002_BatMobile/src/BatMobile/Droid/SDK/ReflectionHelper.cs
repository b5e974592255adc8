/*
 * Treats the assembly defining this class, the Android app assembly, as the entry assembly.
 */
using System.Reflection;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class ReflectionHelper : IReflectionHelper
    {
        public Assembly GetEntryAssembly()
        {
            return this.GetType().Assembly;
        }
    }
}
