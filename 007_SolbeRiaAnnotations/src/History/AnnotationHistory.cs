using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SolbeRia.Annotations.Tools;

namespace SolbeRia.Annotations.History
{
    /// <summary>
    /// One undo step.
    /// </summary>
    public abstract class AnnotationHistory
    {
        /// <summary>
        /// Undoes the change on the annotations and the image.
        /// </summary>
        public abstract void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer);
    }

    /// <summary>
    /// An annotation was added: undo removes it.
    /// </summary>
    public class CreationAnnotationHistory : AnnotationHistory
    {
        private readonly SKPathContainer _path;

        public CreationAnnotationHistory(SKPathContainer path) => _path = path;

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer) => paths.Remove(_path);
    }

    /// <summary>
    /// An annotation was removed: undo puts it back.
    /// </summary>
    public class DeletionAnnotationHistory : AnnotationHistory
    {
        private readonly SKPathContainer _path;

        public DeletionAnnotationHistory(SKPathContainer path) => _path = path;

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer)
        {
            _path.IsSelected = false;
            paths.Add(_path);
        }
    }

    /// <summary>
    /// An annotation was moved, scaled or turned: undo gives it back its matrix and angle.
    /// </summary>
    public class MatrixChangeHistory : AnnotationHistory
    {
        private readonly int _id;
        private readonly SKMatrix _matrix;
        private readonly float _angle;

        public MatrixChangeHistory(SKPathContainer path)
        {
            _id = path.Id;
            _matrix = path.Matrix;
            _angle = path.CurrentAngle;
        }

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer)
        {
            SKPathContainer path = paths.FirstOrDefault(p => p.Id == _id);
            if (path != null)
            {
                path.SetMatrix(_matrix);
                path.CurrentAngle = _angle;
            }
        }
    }

    /// <summary>
    /// The text or the box of a text annotation changed: undo gives both back.
    /// </summary>
    public class PathTextChangeHistory : AnnotationHistory
    {
        private readonly int _id;
        private readonly string _text;
        private readonly SKRect _box;
        private readonly SKMatrix _matrix;

        public PathTextChangeHistory(TextSKPathContainer path)
        {
            _id = path.Id;
            _text = path.Text;
            _box = path.Path.Bounds;
            _matrix = path.Matrix;
        }

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer)
        {
            if (paths.FirstOrDefault(p => p.Id == _id) is TextSKPathContainer path)
            {
                path.Text = _text;
                path.Path.Reset();
                path.Path.AddRect(_box);
                path.SetMatrix(_matrix);
            }
        }
    }

    /// <summary>
    /// The colours, size or opacity of an annotation changed: undo gives them back.
    /// </summary>
    public class StyleChangeHistory : AnnotationHistory
    {
        private readonly int _id;
        private readonly SKColor _internalColor;
        private readonly SKColor _externalColor;
        private readonly SKColor _backgroundColor;
        private readonly float _strokeSize;
        private readonly byte _alpha;

        public StyleChangeHistory(int id, SKColor internalColor, SKColor externalColor, SKColor backgroundColor, float strokeSize, byte alpha)
        {
            _id = id;
            _internalColor = internalColor;
            _externalColor = externalColor;
            _backgroundColor = backgroundColor;
            _strokeSize = strokeSize;
            _alpha = alpha;
        }

        public bool HasChanged(SKPathContainer path)
        {
            return path.InternalColor != _internalColor || path.ExternalColor != _externalColor || path.BackgroundColor != _backgroundColor
                || path.StrokeSize != _strokeSize || path.Alpha != _alpha;
        }

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer)
        {
            SKPathContainer path = paths.FirstOrDefault(p => p.Id == _id);
            if (path != null)
            {
                path.InternalColor = _internalColor;
                path.ExternalColor = _externalColor;
                path.BackgroundColor = _backgroundColor;
                path.StrokeSize = _strokeSize;
                path.Alpha = _alpha;
                path.ConvertShapeAnnot(null, false);
                (path as TextSKPathContainer)?.UpdateTextRect();
            }
        }
    }

    /// <summary>
    /// The image was turned or cropped, which also moved and resized the annotations: undo gives
    /// back the image and the annotations' matrices, angles and sizes.
    /// </summary>
    public class ImageChangeHistory : AnnotationHistory
    {
        private readonly SKBitmap _image;
        private readonly List<(SKPathContainer Path, SKMatrix Matrix, float Angle, float StrokeSize, float TextSize)> _paths;

        public ImageChangeHistory(SKBitmap image, List<SKPathContainer> paths)
        {
            _image = image;
            _paths = paths.Select(p => (p, p.Matrix, p.CurrentAngle, p.StrokeSize, p.Paint.TextSize)).ToList();
        }

        public override void RollBack(ref List<SKPathContainer> paths, SKImageContainer imageContainer)
        {
            imageContainer.Image = _image;
            foreach (var saved in _paths)
            {
                saved.Path.SetMatrix(saved.Matrix);
                saved.Path.CurrentAngle = saved.Angle;
                saved.Path.StrokeSize = saved.StrokeSize;
                saved.Path.Paint.TextSize = saved.TextSize;
            }
        }
    }
}
