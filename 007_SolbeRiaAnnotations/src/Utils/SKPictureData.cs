using System;
using SkiaSharp;

namespace SolbeRia.Annotations.Utils
{
    /// <summary>
    /// What was done to the picture before it was saved.
    /// </summary>
    [Flags]
    public enum PictureChanges
    {
        None = 0,
        Annotation = 1,
        Timestamp = 2,
        Crop = 4,
        Rotate = 8
    }

    /// <summary>
    /// The saved picture: its encoded data and changes, or the error met while saving it.
    /// </summary>
    public class SKPictureData
    {
        public SKData Data { get; set; }

        public PictureChanges Changes { get; set; }

        public Exception ErrorException { get; set; }
    }
}
