// Replaces SkiaSharp.Views.Forms' SKCanvasView (package SkiaSharp.Views.Forms): draws into a SkiaSharp surface of the view's size
// in the screen's pixels (its units times Device.Info.ScalingFactor), as on Android; touches are in those pixels.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public interface ISKCanvasViewController
    {
        /// <summary>What the platform calls on a touch.</summary>
        void OnTouch(SKTouchEventArgs e);
    }

    public class SKCanvasView : View, ISKCanvasViewController
    {
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

        /// <summary>Size of the surface last drawn, in pixels.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Draws the view again: a surface of the view's size, in pixels, is handed to PaintSurface.</summary>
        public void InvalidateSurface()
        {
            // Paints at once, on the calling thread, before returning, unlike SkiaSharp's view,
            // which only marks itself for redrawing so that PaintSurface is raised on a later draw
            // pass. A view not yet laid out, with a width or height of 0, gets a CanvasSize of 0
            // and no PaintSurface.
            double scale = Width > 0 && Height > 0 ? Device.Info.ScalingFactor : 0;
            var info = new SKImageInfo((int)(Width * scale), (int)(Height * scale));
            CanvasSize = new SKSize(info.Width, info.Height);
            if (info.Width == 0 || info.Height == 0)
                return;
            using (var surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        void ISKCanvasViewController.OnTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
                Touch?.Invoke(this, e);
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public enum SKTouchAction { Entered, Pressed, Moved, Released, Cancelled, Exited, WheelChanged }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        public bool Handled { get; set; }
        public long Id { get; }
        public SKTouchAction ActionType { get; }
        public SKPoint Location { get; }
        public bool InContact { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));

        public static SKPoint ToSKPoint(this Point point) => new SKPoint((float)point.X, (float)point.Y);

        public static Point ToFormsPoint(this SKPoint point) => new Point(point.X, point.Y);
    }
}
