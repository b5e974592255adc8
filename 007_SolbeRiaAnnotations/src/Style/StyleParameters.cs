namespace SolbeRia.Annotations.Style
{
    public static class StyleParameters
    {
        /// <summary>
        /// Default stroke size, in dp.
        /// </summary>
        public const float DefaultSize = 5;

        /// <summary>
        /// Gets or sets the screen density: canvas pixels per dp.
        /// </summary>
        public static float Density { get; set; } = 1;
    }
}
