/*
 * Picks the row template for a checklist list: piece view models get the piece title template,
 * sub-piece view models get the sub-piece title template, and every other item gets the
 * control-point template.
 */
using Xamarin.Forms;
using BatMobile.Site.GrillesCotation.Pieces;

namespace BatMobile.Site.GrillesCotation.View
{
    public class ChecklistDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PieceTitleTemplate { get; set; }
        public DataTemplate SousPieceTitleTemplate { get; set; }
        public DataTemplate PointControleTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Any other item, null included, falls through to PointControleTemplate.
            if (item is PieceChantierViewModel)
                return PieceTitleTemplate;
            else if (item is SousPieceViewModel)
                return SousPieceTitleTemplate;
            else
                return PointControleTemplate;
        }
    }
}
