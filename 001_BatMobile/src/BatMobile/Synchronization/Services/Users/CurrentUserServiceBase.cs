/*
 * Base for services about the signed-in user. It appends currentuser to the users v2 path and
 * passes the client config through.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Users
{
    public abstract class CurrentUserServiceBase : UsersServiceBase
    {
        private static readonly string CURRENTUSER = "currentuser";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, CURRENTUSER);

        public CurrentUserServiceBase(IClientConfig clientConfig = null) : base(clientConfig)
        {
        }
    }
}
