namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// Maps page-relative document coordinates to view coordinates and back. Reset is called
    /// whenever the document moves, zooms, renders or is resized.
    /// </summary>
    public interface IDocumentPositionTransformer
    {
        void Reset();

        void Transform(double documentX, double documentY, out double viewX, out double viewY);

        void TransformReverse(double viewX, double viewY, out double documentX, out double documentY);
    }
}
