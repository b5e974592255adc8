using System;
using System.Net.Http.Headers;
using System.Text;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.CouchDB.Connection
{
    public class DefaultBasicAuthClientConfig : IClientConfig
    {
        public AuthenticationHeaderValue AuthenticationHeader =>
            new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(
                    ApplicationServices.Session.CurrentUser.Username + ":" + ApplicationServices.Session.SecurePassword.Decrypt())));

        public string Host => ApplicationServices.Host;

        public string RootPath => ServerSettings.DefaultWebServiceName;
    }
}
