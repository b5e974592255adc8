/*
 * Maps ContactCivilite values to and from the wording strings in Business, so a civility shown as
 * text can be parsed back into the enum.
 */
using BatMobile.Wording;

namespace BatMobile.Referentiel.Contact
{
    public static class ContactCiviliteExtensions
    {
        public static string CiviliteToString(this ContactCivilite civilite)
        {
            switch(civilite)
            {
                case ContactCivilite.Mr:
                {
                    return Business.civiliteM;
                }
                case ContactCivilite.Mrs:
                {
                    return Business.civiliteMme;
                }
                case ContactCivilite.MrAndMrs:
                {
                    return Business.civiliteMAndMme;
                }
                // Other and any value not listed above render as an empty string.
                default:
                {
                    return string.Empty;
                }
            }
        }

        public static ContactCivilite StringToCivilite(this string civilite)
        {
            // Equals is called on the wording rather than on the input, so a null input is
            // compared instead of dereferenced; matching is exact and case-sensitive.
            if(Business.civiliteM.Equals(civilite))
            {
                return ContactCivilite.Mr;
            }

            if(Business.civiliteMme.Equals(civilite))
            {
                return ContactCivilite.Mrs;
            }

            if(Business.civiliteMAndMme.Equals(civilite))
            {
                return ContactCivilite.MrAndMrs;
            }

            // Any text that matches none of the three wordings, including null, maps to Other.
            return ContactCivilite.Other;
        }
    }
}
