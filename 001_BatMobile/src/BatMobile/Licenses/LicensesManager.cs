using System.Threading.Tasks;
using BatMobile.Licenses.Device;
using BatMobile.SDK.Licenses;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;

namespace BatMobile.Licenses
{
    /// <summary>
    /// Licence checks of the sign-in. Online, the licences service must grant this device a seat;
    /// its reply is kept in the user's folder. Offline, that last reply must be a grant of the seat
    /// of this device.
    /// </summary>
    public class LicensesManager : ILicensesManager
    {
        private static readonly string SLOT_RESULT_ID = "RequestSlotResult";

        public async Task<bool> CheckLicenseAsync(UserBase user)
        {
            var result = await RequestSlotHelper.RequestSlotAsync(user.Id).NoSync();
            // No reply (network failure) leaves the last one in place; a refusal replaces a grant.
            if (result != null)
            {
                await new ObsoleteGenericSaver(PathFactoryBase.GetUserDirectory(user.Username)).SaveAsync(SLOT_RESULT_ID, result).NoSync();
            }
            return result?.IsAuthorized == true;
        }

        public async Task<bool> CheckLocalLicenseAsync(UserBase user)
        {
            if (user == null)
            {
                return false;
            }
            var (result, _) = await new ObsoleteGenericSaver(PathFactoryBase.GetUserDirectory(user.Username)).DeserializeAsync<RequestSlotResultDto>(SLOT_RESULT_ID).NoSync();
            var request = await RequestSlotHelper.GetCurrentRequestSlotDtoAsync().NoSync();
            return result?.IsAuthorized == true && result.DeviceId == request?.Device?.Id;
        }
    }
}
