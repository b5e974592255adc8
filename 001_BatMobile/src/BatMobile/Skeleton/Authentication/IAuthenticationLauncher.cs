/*
 * Single-method contract that starts authentication asynchronously for a given Session.
 */
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Authentication
{
    public interface IAuthenticationLauncher
    {
        Task Launch(Session session);
    }
}
