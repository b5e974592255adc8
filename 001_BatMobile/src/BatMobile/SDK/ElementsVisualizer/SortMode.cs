/*
 * Sort order for elements: default, by type or alphabetical.
 */
namespace BatMobile.SDK.ElementsVisualizer
{
    public enum SortMode
    {
        Default,
        ByType,
        Alphabetical
    }
}
