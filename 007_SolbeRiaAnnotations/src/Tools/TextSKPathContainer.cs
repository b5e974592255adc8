using SkiaSharp;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.Utils;

namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// A text annotation: its path is the text box, its text is wrapped in it at
    /// <see cref="SKPaint.TextSize"/>, which follows <see cref="SKPathContainer.StrokeSize"/>.
    /// </summary>
    public class TextSKPathContainer : SKPathContainer
    {
        public TextSKPathContainer(int id, SKPath path, SKPaint paint) : base(id, path, paint)
        {
        }

        public string Text { get; set; }

        public bool IsUnderlined { get; set; }

        public bool IsBold => Paint.Typeface != null && Paint.Typeface.FontWeight > (int)SKFontStyleWeight.Normal;

        public bool IsItalic => Paint.Typeface != null && Paint.Typeface.FontSlant != SKFontStyleSlant.Upright;

        /// <summary>
        /// Gets or sets whether a tap on the box opens the text editor.
        /// </summary>
        public bool TextModificationEnabled { get; set; } = true;

        /// <summary>
        /// Sets the text size to the stroke size and, with <paramref name="fitHeight"/>, makes the
        /// box taller when the wrapped text needs it (a box sized by hand keeps its size).
        /// </summary>
        public void UpdateTextRect(bool fitHeight = true)
        {
            Paint.TextSize = StrokeSize;
            SKRect box = Path.Bounds;
            SKPoint unitX = Matrix.MapVector(1, 0);
            SKPoint unitY = Matrix.MapVector(0, 1);
            float scaleY = new Vector(unitY.X, unitY.Y).Length();
            float neededHeight = PathContainerHelper.WrapText(Paint, Text, box.Width * new Vector(unitX.X, unitX.Y).Length()).Count * Paint.FontSpacing / scaleY;
            if (fitHeight && neededHeight > box.Height)
            {
                box.Bottom = box.Top + neededHeight;
                Path.Reset();
                Path.AddRect(box);
            }
            UpdateManipulationContours();
        }
    }
}
