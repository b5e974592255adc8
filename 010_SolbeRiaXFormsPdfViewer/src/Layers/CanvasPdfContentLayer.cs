namespace SolbeRia.XForms.PdfViewer.Layers
{
    /// <summary>
    /// A layer covering the whole view, whose canvas draws each page point where Matrix puts it.
    /// </summary>
    public class CanvasPdfContentLayer : PdfContentLayer
    {
    }
}
