/*
 * Contract with two asynchronous license checks for a user, each returning true or false.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton.Users;

namespace BatMobile.SDK.Licenses
{
    public interface ILicensesManager
    {
        Task<bool> CheckLicenseAsync(UserBase user);
        Task<bool> CheckLocalLicenseAsync(UserBase user);
    }
}
