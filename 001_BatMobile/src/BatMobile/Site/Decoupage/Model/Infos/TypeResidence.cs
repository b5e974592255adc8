/*
 * Maps each TypeResidence value to its display text from Wording.Business. TypeResidenceViewModel
 * wraps one value and returns that text from ToString, which lets a list display the label instead
 * of the enum name.
 */
namespace BatMobile.Site.Decoupage.Model.Infos
{
    #region Extensions
    public static class TypeResidenceExtensions
    {
        public static string ValueToString(this TypeResidence type)
        {
            switch (type)
            {
                case TypeResidence.ResidencePrincipale:
                    return Wording.Business.primaryResidence;
                case TypeResidence.ResidenceSecondaire:
                    return Wording.Business.secondaryResidence;
                case TypeResidence.Location:
                    return Wording.Business.location;
                case TypeResidence.Psla:
                    return Wording.Business.residencePSLA;
                case TypeResidence.ActiviteProfessionnelle:
                    return Wording.Business.residenceProfessionalActivity;
                // Covers any value without a case, including integers cast to TypeResidence, and
                // gives an empty label.
                default:
                    return string.Empty;
            }
        }
    }
    #endregion

    public class TypeResidenceViewModel
    {
        public TypeResidence TypeResidence { get; set; }
        public TypeResidenceViewModel(TypeResidence typeResidence) { TypeResidence = typeResidence; }
        /// <summary>
        /// Delegates to ValueToString, so an unmapped value shows as empty text.
        /// </summary>
        public override string ToString() => TypeResidence.ValueToString();
    }
}
