/*
 * Fetches a PDF's page size from a stream by passing it to the IDocumentSizeGetter that the
 * Xamarin.Forms DependencyService returns.
 */
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    public static class DocumentHelper
    {
        public static async Task<Size> GetDocumentSizeFromStreamAsync(Stream stream)
        {
            return await DependencyService.Get<IDocumentSizeGetter>().GetPDFSizeFromStreamAsync(stream);
        }
    }
}
