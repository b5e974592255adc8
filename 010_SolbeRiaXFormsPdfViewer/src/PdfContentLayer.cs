using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// A view laid over a document by a LayeredPdfView, which sets Matrix and PdfInfosExporter and
    /// calls OnMatrixChanged each time the document moves or zooms, and OnSourceChanged when
    /// another document is shown.
    /// </summary>
    public class PdfContentLayer : ContentView
    {
        /// <summary>
        /// When false, the host hides the layer while the document is moved.
        /// </summary>
        public static readonly BindableProperty DisplayOnMoveProperty =
            BindableProperty.Create(nameof(DisplayOnMove), typeof(bool), typeof(PdfContentLayer), true);

        public bool DisplayOnMove
        {
            get => (bool) GetValue(DisplayOnMoveProperty);
            set => SetValue(DisplayOnMoveProperty, value);
        }

        public PlanTransformationMatrix Matrix { get; set; }

        public PdfInfosExporter PdfInfosExporter { get; set; }

        public virtual void OnMatrixChanged()
        {
        }

        public virtual void OnSourceChanged()
        {
        }
    }
}
