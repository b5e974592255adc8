namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// Where the page lies in the view: its top-left corner, its displayed size and the zoom.
    /// A page-relative point p shows at (XTranslation + p.X * Width, YTranslation + p.Y * Height).
    /// </summary>
    public class PlanTransformationMatrix
    {
        public float XTranslation { get; set; }

        public float YTranslation { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public float Zoom { get; set; }
    }
}
