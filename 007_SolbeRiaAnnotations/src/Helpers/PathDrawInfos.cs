/*
 * Get-only bundle of what PathContainerHelper.DrawPath reads to draw one annotation; it draws from
 * copies of Path and Paint, so drawing leaves these unchanged.
 */
using SkiaSharp;
using SolbeRia.Annotations.Tools;

namespace SolbeRia.Annotations.Helpers
{
    /// <summary>
    /// What is needed to draw one annotation; colours have their opacity applied, the angle is in radians.
    /// </summary>
    public class PathDrawInfos
    {
        public PathDrawInfos(SKPath path, SKPaint paint, SKMatrix matrix, float angle, string text, SKColor internalColor, SKColor externalColor, SKColor backgroundColor, bool isUnderlined, AnnotationToolType tool)
        {
            Path = path;
            Paint = paint;
            Matrix = matrix;
            Angle = angle;
            Text = text;
            InternalColor = internalColor;
            ExternalColor = externalColor;
            BackgroundColor = backgroundColor;
            IsUnderlined = isUnderlined;
            Tool = tool;
        }

        public SKPath Path { get; }
        public SKPaint Paint { get; }
        public SKMatrix Matrix { get; }
        /// <summary>
        /// Used only for text: DrawPath turns the box by it about its centre, swapping width and
        /// height when the sine's magnitude exceeds 0.5, as at π/2.
        /// </summary>
        public float Angle { get; }
        public string Text { get; }
        public SKColor InternalColor { get; }
        public SKColor ExternalColor { get; }
        public SKColor BackgroundColor { get; }
        public bool IsUnderlined { get; }
        /// <summary>
        /// Text tools draw wrapped text on BackgroundColor; others fill with InternalColor, then
        /// stroke with ExternalColor.
        /// </summary>
        public AnnotationToolType Tool { get; }
    }
}
