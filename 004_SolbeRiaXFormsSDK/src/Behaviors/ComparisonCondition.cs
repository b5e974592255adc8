/*
 * The comparisons a condition can test with: equality and ordering.
 */
namespace SolbeRia.XForms.SDK.Behaviors
{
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
