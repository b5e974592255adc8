/*
 * Base layer that places defect markers over a PDF page and follows the page transform held in
 * Matrix. When the matrix changes, it resizes and shifts itself to cover the page plus half a
 * marker size on every side, then lets the subclass refresh its markers. It also works out the
 * visible area as fractions of the page size.
 */
using System.Linq;

using BatMobile.Site.Reserve.Item;

using SolbeRia.XForms.PdfViewer;

using Xamarin.Forms;

namespace BatMobile.Site.Plan.Reserves
{
    public abstract class DefectsLayerBase : PdfContentLayer
    {
        /// <summary>
        /// Yields null when no resource has this key or its value is not a DataTemplate.
        /// </summary>
        protected DataTemplate ItemTemplate => Resources.FirstOrDefault(r => r.Key.Equals("pastilleTemplate")).Value as DataTemplate;

        protected Rectangle GetVisibleBounds()
        {
            if (Matrix != null)
            {
                Rectangle visibility = PdfInfosExporter.GetCurrentVisiblePdfBounds();
                double halfPastilleSize = PastilleVisualTemplate.PastilleSize/2d;

                // A negative translation means the page is scrolled left; e.g. XTranslation -500,
                // PastilleSize 20, Width 2000 gives (500-10)/2000 = 0.245.
                double pourcentVisibleX = (-Matrix.XTranslation - halfPastilleSize)/Matrix.Width;
                double pourcentVisibleY = (-Matrix.YTranslation - halfPastilleSize)/Matrix.Height;

                pourcentVisibleX = pourcentVisibleX > 0 ? pourcentVisibleX : 0;
                pourcentVisibleY = pourcentVisibleY > 0 ? pourcentVisibleY : 0;


                double tempX = Matrix.Width - visibility.Width;
                double tempY = Matrix.Height - visibility.Height;

                tempX = tempX > 0 ? tempX : 0;
                tempY = tempY > 0 ? tempY : 0;

                // Width minus tempX equals the smaller of page and visible width; e.g. page 2000,
                // visible 800 gives (800+20)/2000 = 0.41.
                double pourcentWidth = (Matrix.Width - tempX + PastilleVisualTemplate.PastilleSize)/Matrix.Width;
                double pourcentHeight = (Matrix.Height - tempY + PastilleVisualTemplate.PastilleSize)/Matrix.Height;

                return new Rectangle(pourcentVisibleX, pourcentVisibleY, pourcentWidth, pourcentHeight);
            }

            // Without a matrix an empty rectangle is returned.
            return new Rectangle();
        }

        public override void OnMatrixChanged()
        {
            if (!DisplayOnMove && !IsVisible)
            {
                return;
            }

            // Leaves the layout and markers alone when they already match the matrix, so no
            // redundant refresh runs.
            if (WidthRequest == Matrix.Width + PastilleVisualTemplate.PastilleSize &&
                HeightRequest == Matrix.Height + PastilleVisualTemplate.PastilleSize &&
                TranslationX == Matrix.XTranslation - PastilleVisualTemplate.PastilleSize/2d &&
                TranslationY == Matrix.YTranslation - PastilleVisualTemplate.PastilleSize/2d)
            {
                return;
            }

            WidthRequest = Matrix.Width + PastilleVisualTemplate.PastilleSize;
            HeightRequest = Matrix.Height + PastilleVisualTemplate.PastilleSize;
            TranslationX = Matrix.XTranslation - PastilleVisualTemplate.PastilleSize/2d;
            TranslationY = Matrix.YTranslation - PastilleVisualTemplate.PastilleSize/2d;

            UpdateVisibleDefects();
        }

        protected abstract void UpdateVisibleDefects();
    }
}
