/*
 * Opens the device's system settings.
 */
namespace BatMobile.SDK.Utils
{
    public interface ISystemSettingsService
    {
        void OpenSystemSettings();
    }
}
