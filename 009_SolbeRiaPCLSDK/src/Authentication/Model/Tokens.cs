namespace SolbeRia.PCL.SDK.Authentication.Model
{
    /// <summary>
    /// Access and refresh tokens given by the OAuth2 server.
    /// </summary>
    public class Tokens
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public Tokens(string refreshToken)
        {
            RefreshToken = refreshToken;
        }

        public Tokens(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }
    }
}
