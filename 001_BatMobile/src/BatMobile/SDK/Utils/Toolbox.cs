/*
 * Membership tests that read as value.In(a, b) or value.NotIn(a, b), comparing with default
 * equality against the given arguments.
 */
using System.Linq;

namespace BatMobile.SDK.Utils
{
    public static class Toolbox
    {
        public static bool NotIn<T>(this T source, params T[] elements) => !elements.Contains(source);

        public static bool In<T>(this T source, params T[] elements) => elements.Contains(source);
    }
}
