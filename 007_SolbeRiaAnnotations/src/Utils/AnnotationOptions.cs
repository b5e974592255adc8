using SkiaSharp;
using SolbeRia.Annotations.Style;
using SolbeRia.Annotations.Tools;

namespace SolbeRia.Annotations.Utils
{
    /// <summary>
    /// Options of the annotation screen, applied by <see cref="AnnotationsViewModelBase.SetAnnotationOptions"/>.
    /// </summary>
    public class AnnotationOptions
    {
        public AnnotationOptions(bool canCrop, bool canRotate, bool canAnnotate, bool canTimestamp)
        {
            CanCrop = canCrop;
            CanRotate = canRotate;
            CanAnnotate = canAnnotate;
            CanTimestamp = canTimestamp;
        }

        public bool CanCrop { get; set; }

        public bool CanRotate { get; set; }

        public bool CanAnnotate { get; set; }

        public bool CanTimestamp { get; set; }

        public string TimestampFormat { get; set; } = "g";

        public float SelectedThickness { get; set; } = StyleParameters.DefaultSize;

        public SKColor? SelectedColor { get; set; }

        public AnnotationToolType? SelectedTool { get; set; }

        public float Density { get; set; } = 1;

        public bool SaveIfNoChanges { get; set; }

        /// <summary>
        /// When set, the screen opens in crop mode around this point of the image (in image pixels).
        /// </summary>
        public SKPoint? CropModeCenter { get; set; }
    }
}
