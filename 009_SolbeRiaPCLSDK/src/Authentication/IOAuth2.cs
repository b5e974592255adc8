/*
 * Contract for objects that take a token to update their authentication header.
 */
namespace SolbeRia.PCL.SDK.Authentication
{
    public interface IOAuth2
    {
        void UpdateAuthenticationHeader(string token);

    }
}
