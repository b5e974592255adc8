/*
 * Wraps a ModePaiement value so that its text comes from a wording resource: ToString hands the
 * value to ValueToString, which picks the matching Skeleton entry.
 */
using BatMobile.Wording;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    public class ModePaiementViewModel
    {
        public ModePaiement ModePaiement { get; private set; }
        public ModePaiementViewModel(ModePaiement mode)
        {
            ModePaiement = mode;
        }
        /// <summary>
        /// For example, VIREMENT displays as Wording.Skeleton.bankTransfer.
        /// </summary>
        public override string ToString() => ModePaiement.ValueToString();
    }

    public static class ModePaiementExtensions
    {
        public static string ValueToString(this ModePaiement modePaiement)
        {
            // Only CHEQUE, VIREMENT and OTHER have wording; each maps to one Skeleton entry.
            switch (modePaiement)
            {
                case ModePaiement.CHEQUE:
                    return Wording.Skeleton.bankCheck;
                case ModePaiement.VIREMENT:
                    return Wording.Skeleton.bankTransfer;
                case ModePaiement.OTHER:
                    return Wording.Skeleton.other;
                default:
                    // Any other value gives an empty string instead of throwing.
                    return string.Empty;
            }
        }
    }
}
