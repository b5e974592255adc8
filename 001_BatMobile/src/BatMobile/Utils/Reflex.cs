using System;
using System.Linq.Expressions;

namespace BatMobile.Utils
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class Reflex
    {
        /// <summary>
        /// Gets the name of the member read by an expression such as <c>(T x) =&gt; x.Member</c>.
        /// </summary>
        public static string GetMemberName<T, TMember>(Expression<Func<T, TMember>> member)
        {
            return ((MemberExpression)member.Body).Member.Name;
        }
    }
}
