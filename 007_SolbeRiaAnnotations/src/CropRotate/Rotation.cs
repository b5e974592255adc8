/*
 * Quarter turns and the bitmaps turned by them. The order of the members matters: a member's value
 * times 90 gives its angle, and CropRotateViewModel steps through them modulo 4. RotateBitmap
 * returns a new bitmap, and the caller disposes of it.
 */
using SkiaSharp;

namespace SolbeRia.Annotations.CropRotate
{
    /// <summary>
    /// Quarter turns clockwise.
    /// </summary>
    public enum Rotation
    {
        ROTATION0,
        ROTATION90,
        ROTATION180,
        ROTATION270
    }

    public static class RotationExtensions
    {
        /// <summary>
        /// Angle in degrees.
        /// </summary>
        public static float GetAngleFromRotation(this Rotation rotation) => (int)rotation * 90;
    }

    public static class CropRotateHelper
    {
        /// <summary>
        /// Returns a new bitmap: the given one turned clockwise.
        /// </summary>
        public static SKBitmap RotateBitmap(SKBitmap bitmap, Rotation rotation)
        {
            bool swap = rotation == Rotation.ROTATION90 || rotation == Rotation.ROTATION270;
            SKBitmap rotated = new SKBitmap(swap ? bitmap.Height : bitmap.Width, swap ? bitmap.Width : bitmap.Height, bitmap.ColorType, bitmap.AlphaType);
            using (SKCanvas canvas = new SKCanvas(rotated))
            {
                // This step and the next two centre the source on the new bitmap. At 90 degrees, a
                // 200x100 source goes onto a 100x200 bitmap: its corner (0,0) lands at (100,0) and
                // (200,100) lands at (0,200).
                canvas.Translate(rotated.Width / 2f, rotated.Height / 2f);
                canvas.RotateDegrees(rotation.GetAngleFromRotation());
                canvas.Translate(-bitmap.Width / 2f, -bitmap.Height / 2f);
                canvas.DrawBitmap(bitmap, 0, 0);
            }
            return rotated;
        }
    }
}
