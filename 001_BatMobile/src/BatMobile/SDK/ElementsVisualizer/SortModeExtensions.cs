namespace BatMobile.SDK.ElementsVisualizer
{
    public static class SortModeExtensions
    {
        /// <summary>
        /// The Font Awesome glyph of the sort: by type (layers), alphabetical (A to Z), else the plain sort arrows.
        /// </summary>
        public static string GetSortIcon(this SortMode mode)
        {
            switch (mode)
            {
                case SortMode.ByType:
                    return "\uF5FD";
                case SortMode.Alphabetical:
                    return "\uF15D";
                default:
                    return "\uF0DC";
            }
        }
    }
}
