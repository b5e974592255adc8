/*
 * Holds one border segment to draw: a frame rectangle plus an anti-aliased paint with the given
 * colour and stroke width.
 */
using Android.Graphics;

namespace BatMobile.Droid.Renderers
{
    public class BorderLayer
    {
        public RectF Frame { get; set; }

        public Paint Paint { get; private set; }

        public BorderLayer(Color color, float strokeWidth, RectF frame)
        {
            Frame = frame;

            Paint = new Paint
            {
                AntiAlias = true,
                StrokeWidth = strokeWidth,
                Color = color
            };
            // With the stroke style set, the width applies across the line that the renderer
            // draws.
            Paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
        }
    }
}
