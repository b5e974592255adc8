// Stand-in for the Android head's ReflectionHelper (002 Droid/SDK): the app's entry assembly is the
// head's own, here the host's.
using System.Reflection;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostReflectionHelper : IReflectionHelper
    {
        public Assembly GetEntryAssembly() => GetType().Assembly;
    }
}
