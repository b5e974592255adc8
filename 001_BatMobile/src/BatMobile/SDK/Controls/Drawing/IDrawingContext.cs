/*
 * Observable list of completed SkiaSharp paths, plus the size of the drawing.
 */
using SkiaSharp;
using System.Collections.ObjectModel;

namespace BatMobile.SDK.Controls.Drawing
{
    public interface IDrawingContext
    {
        ObservableCollection<SKPath> CompletedPaths { get; set; }
        SKSize DrawingSize { get; set; }
    }
}
