namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// An item placed on the document, at page-relative coordinates (0..1 on each axis).
    /// </summary>
    public interface IDocumentLocatable
    {
        double DocumentX { get; }

        double DocumentY { get; }

        bool IsVisible { get; set; }
    }
}
