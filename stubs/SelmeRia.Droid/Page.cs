// Stand-in for the Lormevik PDF engine's Java classes Page and PageContent (SelmeRia.Droid.*), whose binding
// is in no file: PDFtoImage renders a page, and the drawings of new pages are kept until the document is saved.
using System.Collections.Generic;
using Android.Graphics;
using SkiaSharp;

namespace SelmeRia.Droid
{
    /// <summary>
    /// A picture embedded in a document.
    /// </summary>
    public class DocImage : Java.Lang.Object
    {
        internal readonly SKImage Image;

        internal DocImage(SKImage image)
        {
            Image = image;
        }
    }

    /// <summary>
    /// Drawing operations of a page; the current matrix maps the unit square of an image to page units.
    /// </summary>
    public class PageContent : Java.Lang.Object
    {
        internal readonly List<(DocImage Image, Matrix Matrix)> Images = new List<(DocImage, Matrix)>();
        readonly Stack<Matrix> _saved = new Stack<Matrix>();
        Matrix _matrix;

        public void Create()
        {
            Images.Clear();
            _matrix = new Matrix(1, 1, 0, 0);
        }

        public void GSSave() => _saved.Push(_matrix);

        public void GSRestore() => _matrix = _saved.Pop();

        public void GSSetMatrix(Matrix matrix) => _matrix = matrix;

        public void DrawImage(DocImage image) => Images.Add((image, _matrix));
    }

    /// <summary>
    /// A page of a document, in PDF units (y upward).
    /// </summary>
    public class Page : Java.Lang.Object
    {
        readonly Document _doc;
        readonly int _pageNo;
        readonly List<(DocImage Image, Matrix Matrix)> _images = new List<(DocImage, Matrix)>();

        internal Page(Document doc, int pageNo, float width, float height)
        {
            _doc = doc;
            _pageNo = pageNo;
            Width = width;
            Height = height;
        }

        internal float Width { get; }
        internal float Height { get; }

        /// <summary>
        /// Renders the page into the bitmap through the matrix (a negative ScaleY with Y at the
        /// bitmap height turns the page upright).
        /// </summary>
        public bool RenderToBmp(Bitmap bitmap, Matrix matrix)
        {
            int width = (int)(Width * matrix.ScaleX);
            int height = (int)(Height * System.Math.Abs(matrix.ScaleY));
            var options = new PDFtoImage.RenderOptions(Width: width, Height: height, BackgroundColor: SKColors.Transparent);
            using (var page = PDFtoImage.Conversion.ToImage(_doc.Data, _pageNo, options: options))
            using (var canvas = new SKCanvas(bitmap.SKBitmap))
            {
                canvas.DrawBitmap(page, matrix.X, matrix.ScaleY < 0 ? matrix.Y - height : matrix.Y);
            }
            return true;
        }

        public DocImage AddResImage(DocImage image) => image;

        public bool AddContent(PageContent content, bool flush)
        {
            _images.AddRange(content.Images);
            return true;
        }

        /// <summary>Draws the page's images on a canvas whose y runs downward.</summary>
        internal void Draw(SKCanvas canvas)
        {
            foreach (var (image, m) in _images)
                canvas.DrawImage(image.Image, SKRect.Create(m.X, Height - m.Y - m.ScaleY, m.ScaleX, m.ScaleY));
        }
    }
}
