using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// Platform service reading a document's page size from its stream.
    /// </summary>
    public interface IDocumentSizeGetter
    {
        Task<Size> GetPDFSizeFromStreamAsync(Stream stream);
    }
}
