// Stand-in for the Android renderer of part 011 (SolbeRia.XForms.PdfViewer.Droid), which drives the
// PDF engine bound in part 006: neither builds here. It draws nothing. It reads the page count and
// the first page's size with PdfPig, keeps the scale and the reference point (the view origin in
// displayed page coordinates) as the renderer does, and tells its DocumentView of each change and of
// the single and long taps that the platform (here the start) sends it.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer.Droid
{
    public class PdfViewHandler : INativeHandler, IDocumentPositionTransformer, IDocumentSizeGetter
    {
        private readonly DocumentView _view;
        private Size _pageSize;
        private float _scale = 1;
        private Point _reference;

        /// <summary>
        /// Gives each DocumentView that the app shows a handler, as Forms gives it a renderer.
        /// </summary>
        public static void Init(Application application)
        {
            application.DescendantAdded += (s, e) =>
            {
                if (e.Element is DocumentView view)
                    new PdfViewHandler(view);
            };
        }

        public PdfViewHandler()
        {
        }

        public PdfViewHandler(DocumentView view)
        {
            _view = view;
            view.Transformer = this;
            view.Handler = this;
        }

        public async Task<Size> GetPDFSizeFromStreamAsync(Stream stream)
        {
            var memory = new MemoryStream();
            await stream.CopyToAsync(memory);
            using (var document = PdfDocument.Open(memory.ToArray()))
            {
                var page = document.GetPage(1);
                if (_view != null)
                    _view.PageCount = document.NumberOfPages;
                return new Size(page.Width, page.Height);
            }
        }

        /// <summary>
        /// Shows the page whole in the view once laid out, else at scale 1.
        /// </summary>
        public async Task<ErrorType> LoadDocAsync(Stream stream, CancellationToken token)
        {
            try
            {
                _pageSize = await GetPDFSizeFromStreamAsync(stream);
            }
            catch (Exception)
            {
                return ErrorType.InvalidFile;
            }
            if (token.IsCancellationRequested)
                return ErrorType.LoadStreamCanceled;
            _view.DocumentSize = _pageSize;
            _scale = _view.Width > 0 && _view.Height > 0
                ? (float) Math.Min(_view.Width / _pageSize.Width, _view.Height / _pageSize.Height)
                : 1;
            _reference = Point.Zero;
            _view.NotifyDocumentLoaded();
            _view.NotifyPositionChange();
            _view.NotifyDocumentRendered();
            return ErrorType.None;
        }

        public Task UnloadDocAsync()
        {
            _pageSize = Size.Zero;
            return Task.CompletedTask;
        }

        public Point GetCurrentReferencePoint() => _reference;

        public void SetCurrentReferencePoint(Point point)
        {
            _reference = point;
            _view.NotifyPositionChange();
        }

        public float GetPDFScale() => _scale;

        /// <summary>
        /// Zooms about the view's centre, as a pinch there does.
        /// </summary>
        public void SetPDFScale(float scale)
        {
            double cx = _view.Width / 2, cy = _view.Height / 2;
            _reference = new Point((_reference.X + cx) * scale / _scale - cx, (_reference.Y + cy) * scale / _scale - cy);
            _scale = scale;
            _view.NotifyPositionChange();
        }

        public Size GetPDFCurrentSize() => new Size(_pageSize.Width * _scale, _pageSize.Height * _scale);

        public void SetIsMoveEnabled(bool isEnabled)
        {
        }

        public void Reset()
        {
        }

        /// <summary>
        /// A finger's single tap at (x, y) of the page, in the page's units (its size as read), passed on as the renderer
        /// does: at the point of the view where the page shows it.
        /// </summary>
        public void SendSingleTap(double x, double y)
        {
            Transform(x / _pageSize.Width, y / _pageSize.Height, out double viewX, out double viewY);
            _view.NotifySingleTapped((float)viewX, (float)viewY);
        }

        /// <summary>A long tap at (x, y) of the page, passed on as <see cref="SendSingleTap"/>.</summary>
        public void SendLongTap(double x, double y)
        {
            Transform(x / _pageSize.Width, y / _pageSize.Height, out double viewX, out double viewY);
            _view.NotifyLongTapped((float)viewX, (float)viewY);
        }

        public void Transform(double documentX, double documentY, out double viewX, out double viewY)
        {
            var size = GetPDFCurrentSize();
            viewX = documentX * size.Width - _reference.X;
            viewY = documentY * size.Height - _reference.Y;
        }

        public void TransformReverse(double viewX, double viewY, out double documentX, out double documentY)
        {
            var size = GetPDFCurrentSize();
            documentX = (viewX + _reference.X) / size.Width;
            documentY = (viewY + _reference.Y) / size.Height;
        }
    }
}
