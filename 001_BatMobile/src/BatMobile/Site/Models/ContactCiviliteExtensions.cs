/*
 * Converts ContactCivilite values to their Wording.Business labels and back.
 */
namespace BatMobile.Site.Models
{
    public static class ContactCiviliteExtensions
    {
        public static string CiviliteToString(this ContactCivilite civilite)
        {
            // Any value other than the three listed gives an empty string.
            switch (civilite)
            {
                case ContactCivilite.Mr:
                    return Wording.Business.civiliteM;
                case ContactCivilite.Mrs:
                    return Wording.Business.civiliteMme;
                case ContactCivilite.MrAndMrs:
                    return Wording.Business.civiliteMAndMme;
                default:
                    return string.Empty;
            }
        }

        public static ContactCivilite StringToCivilite(this string civilite)
        {
            // Comparison is exact and case-sensitive; null or any unmatched text falls back to Mr,
            // so an empty label from CiviliteToString converts back to Mr.
            if (Wording.Business.civiliteM.Equals(civilite))
                return ContactCivilite.Mr;
            if (Wording.Business.civiliteMme.Equals(civilite))
                return ContactCivilite.Mrs;
            if (Wording.Business.civiliteMAndMme.Equals(civilite))
                return ContactCivilite.MrAndMrs;
            return ContactCivilite.Mr;
        }
    }
}
