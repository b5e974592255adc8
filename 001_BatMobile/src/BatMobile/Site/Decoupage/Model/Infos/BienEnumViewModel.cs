
/*
 * Wraps a BienEnum value so that its display text comes from ValueToString with an empty argument.
 */
namespace BatMobile.Site.Decoupage.Model.Infos
{
    public class BienEnumViewModel
    {
        public BienEnum BienType { get; set; }

        public BienEnumViewModel(BienEnum bienType)
        {
            this.BienType = bienType;
        }
        public override string ToString() => BienType.ValueToString("");
    }

   
}
