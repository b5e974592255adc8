/*
 * Root of the user services; its path is the users v2 constant.
 */
using BatMobile.CouchDB.Connection;

namespace BatMobile.Synchronization.Services.Users
{
    public class UsersServiceBase : ServiceBase
    {
        protected override string RelativeUrl => WSConsts.REFERENTIEL_USERS_V2;

        public UsersServiceBase(IClientConfig clientConfig = null) : base(clientConfig)
        {
        }
    }
}
