/*
 * Default app language choices: French or English variants.
 */
namespace BatMobile.SDK.Utils
{
    public enum DefaultLanguage
    {
        FRENCH,
        ENGLISH_GBR,
        ENGLISH,
        FRENCH_CANADIAN
    }
}
