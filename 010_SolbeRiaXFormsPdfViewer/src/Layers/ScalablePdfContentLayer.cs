using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer.Layers
{
    /// <summary>
    /// A layer sized to the unscaled page, then scaled from its top-left corner and moved with
    /// the page, so its content stays on the page whatever the zoom.
    /// </summary>
    public class ScalablePdfContentLayer : PdfContentLayer
    {
        public ScalablePdfContentLayer()
        {
            AnchorX = 0;
            AnchorY = 0;
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
        }

        /// <summary>
        /// Sizes the layer to the unscaled page. True only when the size has just been set: a page
        /// shown 2000 wide at zoom 2 gives a layer 1000 wide.
        /// </summary>
        protected virtual bool InitSizeIfNeeded()
        {
            var width = Matrix.Width / Matrix.Zoom;
            var height = Matrix.Height / Matrix.Zoom;
            if (WidthRequest == width && HeightRequest == height)
                return false;
            WidthRequest = width;
            HeightRequest = height;
            return true;
        }

        public override void OnMatrixChanged()
        {
            InitSizeIfNeeded();
            Scale = Matrix.Zoom;
            TranslationX = Matrix.XTranslation;
            TranslationY = Matrix.YTranslation;
        }
    }
}
