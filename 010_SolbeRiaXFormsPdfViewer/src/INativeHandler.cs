using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// The platform renderer's side of a DocumentView: it loads the document, and holds its scale
    /// and the reference point, the view origin in displayed page coordinates.
    /// </summary>
    public interface INativeHandler
    {
        Task<ErrorType> LoadDocAsync(Stream stream, CancellationToken token);

        Task UnloadDocAsync();

        Point GetCurrentReferencePoint();

        void SetCurrentReferencePoint(Point point);

        float GetPDFScale();

        void SetPDFScale(float scale);

        /// <summary>
        /// Size of the page as displayed, that is scaled.
        /// </summary>
        Size GetPDFCurrentSize();

        void SetIsMoveEnabled(bool isEnabled);
    }
}
