/*
 * Immutable descriptor of a run of Length positions starting at FromIndex, flagged as highlighted
 * or not.
 */
namespace BatMobile.SDK.Controls
{
    public struct HighlightIndex
    {
        public readonly int FromIndex;

        public readonly bool IsHighlighted;
        public readonly int Length;

        public HighlightIndex(int fromIndex, int length, bool isHighlighted)
        {
            FromIndex = fromIndex;
            Length = length;
            IsHighlighted = isHighlighted;
        }
    }
}
