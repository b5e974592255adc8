/*
 * Six comparison kinds; Preserve keeps every member from being stripped by the linker.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Behaviors
{
    [Preserve(AllMembers = true)]
    public enum ComparisonCondition
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }
}
