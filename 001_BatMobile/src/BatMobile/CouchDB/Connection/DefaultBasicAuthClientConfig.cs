/*
 * Builds an HTTP Basic authorization header, rebuilt on every access, from the session user's
 * username and the decrypted stored password joined by a colon, UTF-8 encoded and Base64 encoded,
 * then sets it on outgoing request headers.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.CouchDB.Connection
{
    public class DefaultBasicAuthClientConfig : ClientConfigBase
    {
        public AuthenticationHeaderValue AuthenticationHeader =>
            new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(
                    ApplicationServices.Session.CurrentUser.Username + ":" + ApplicationServices.UserConnection.Password.Decrypt())));

        public override void ApplyHeaders(HttpRequestHeaders headers) => headers.Authorization = AuthenticationHeader;
    }
}
