/*
 * Autofill hint for an entry: none, username or password.
 */
namespace BatMobile.SDK.Effects.AutofillEffect
{
    public enum AutofillContentType
    {
        None,
        Username,
        Password
    }
}
