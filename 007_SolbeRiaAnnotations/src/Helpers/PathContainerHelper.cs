using System;
using System.Collections.Generic;
using SkiaSharp;
using SolbeRia.Annotations.Horodatage;
using SolbeRia.Annotations.Tools;

namespace SolbeRia.Annotations.Helpers
{
    public static class PathContainerHelper
    {
        /// <summary>
        /// Draws the annotations, placed on the canvas around <paramref name="drawingRect"/>, onto
        /// the image itself.
        /// </summary>
        public static void DrawPathOnFinalCanvas(SKCanvas canvas, List<PathDrawInfos> paths, SKBitmap image, SKRect drawingRect)
        {
            canvas.Save();
            canvas.Scale(image.Width / drawingRect.Width, image.Height / drawingRect.Height);
            canvas.Translate(-drawingRect.Left, -drawingRect.Top);
            foreach (PathDrawInfos path in paths)
            {
                DrawPath(canvas, path);
            }
            canvas.Restore();
        }

        /// <summary>
        /// Draws the time stamp onto the image itself.
        /// </summary>
        public static void DrawHorodatageOnFinalCanvas(SKCanvas canvas, HorodatageViewModel horodatage, SKBitmap image)
        {
            horodatage.Draw(canvas, new SKRect(0, 0, image.Width, image.Height), image.Width / horodatage.DrawingRect.Width);
        }

        /// <summary>
        /// Draws one annotation: the inside in the internal colour, the stroke in the external one;
        /// a text on its background, in the internal colour, turned by its angle.
        /// </summary>
        public static void DrawPath(SKCanvas canvas, PathDrawInfos infos)
        {
            using (SKPath path = new SKPath(infos.Path))
            using (SKPaint paint = infos.Paint.Clone())
            {
                path.Transform(infos.Matrix);
                paint.Style = SKPaintStyle.Fill;
                if (!infos.Tool.IsTextTool())
                {
                    paint.Color = infos.InternalColor;
                    canvas.DrawPath(path, paint);
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = infos.ExternalColor;
                    canvas.DrawPath(path, paint);
                    return;
                }

                // The matrix turns the box by quarter turns: its bounds then have width and height swapped.
                SKRect box = path.Bounds;
                if (Math.Abs(Math.Sin(infos.Angle)) > 0.5)
                {
                    box = SKRect.Create(box.MidX - box.Height / 2, box.MidY - box.Width / 2, box.Height, box.Width);
                }
                canvas.Save();
                canvas.RotateRadians(infos.Angle, box.MidX, box.MidY);
                paint.Color = infos.BackgroundColor;
                canvas.DrawRect(box, paint);
                paint.Color = infos.InternalColor;
                float x = paint.TextAlign == SKTextAlign.Left ? box.Left : paint.TextAlign == SKTextAlign.Center ? box.MidX : box.Right;
                float y = box.Top;
                foreach (string line in WrapText(paint, infos.Text, box.Width))
                {
                    y += paint.FontSpacing;
                    float baseline = y - paint.FontMetrics.Descent;
                    canvas.DrawText(line, x, baseline, paint);
                    if (infos.IsUnderlined)
                    {
                        float width = paint.MeasureText(line);
                        float start = x - (paint.TextAlign == SKTextAlign.Left ? 0 : paint.TextAlign == SKTextAlign.Center ? width / 2 : width);
                        canvas.DrawRect(start, baseline + paint.TextSize / 10, width, Math.Max(1, paint.TextSize / 15), paint);
                    }
                }
                canvas.Restore();
            }
        }

        /// <summary>
        /// Splits the text into lines no wider than <paramref name="width"/>, at spaces and line
        /// breaks; a word wider than a line stays whole.
        /// </summary>
        public static List<string> WrapText(SKPaint paint, string text, float width)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in (text ?? string.Empty).Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string longer = line == null ? word : line + " " + word;
                    if (line != null && paint.MeasureText(longer) > width)
                    {
                        lines.Add(line);
                        longer = word;
                    }
                    line = longer;
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
