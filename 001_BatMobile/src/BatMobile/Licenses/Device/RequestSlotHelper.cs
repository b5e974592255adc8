/*
 * Requests a license slot for this device. It describes the app, the device and an empty browser
 * entry, saves that description locally, then sends it to the slot service. The device id comes
 * from the saved description when one exists, so the same id is reused across calls. Only a newly
 * generated id is fresh. Hardware details are sent only when the user's settings allow tracking.
 * Any failure anywhere in the sequence makes RequestSlotAsync return null.
 */
using System;
using BatMobile.Services.DeviceInfos;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Utils;
using Xamarin.Essentials;

namespace BatMobile.Licenses.Device
{
    public static class RequestSlotHelper
    {
        private static ApplicationDto GetCurrentApplicationDto()
        {
            return new ApplicationDto
            {
                Name = BelneRelApplication.BelneRel_Mobile,
                Version = AppInfo.VersionString,
            };
        }

        private static BrowserDto GetCurrentBrowserDto()
        {
            return null; // BatMobile doesn't need it.
        }

        /// <summary>
        /// When tracking is not allowed, the DTO carries only the device id and the OS platform.
        /// </summary>
        private static DeviceDto GetCurrentDeviceDto(string deviceId, bool isTrackingAllowed)
        {
            var deviceDto = new DeviceDto(deviceId)
            {
                OS = DeviceInfo.Platform.ToString(),
            };

            if (isTrackingAllowed)
            {
                deviceDto.OSVersion = DeviceInfo.VersionString;
                deviceDto.Model = DeviceInfoServices.GetModelName();
                deviceDto.Manufacturer = DeviceInfo.Manufacturer;
                deviceDto.Cpu = DeviceInfoServices.GetCpuModel();
                deviceDto.RamByte = DeviceInfoServices.GetRamBytes();
                // Adds FreeBytes across all reported storage entries as long. For example, entries
                // with 10 GB and 2 GB free give 12 GB.
                deviceDto.AvailableDiskSpaceByte = DeviceInfoServices.GetStorageInformation().Sum(s => (long)s.FreeBytes);
            }

            return deviceDto;
        }

        private static RequestSlotDto BuildCurrentRequestSlotDto(string deviceId, bool isTrackingAllowed)
        {
            return new RequestSlotDto
            {
                Application = GetCurrentApplicationDto(),
                Device = GetCurrentDeviceDto(deviceId, isTrackingAllowed),
                Browser = GetCurrentBrowserDto()
            };
        }

        public static async Task<RequestSlotDto> GetCurrentRequestSlotDtoAsync()
        {
            // Loads the single request-slot record under RequestSlotDto.ID from the global
            // database. It yields null when none is saved yet, which the caller handles.
            return await LazySerialization.GetAsync<RequestSlotDto>(RequestSlotDto.ID, GlobalDatabaseManager.Instance).NoSync();
        }

        public static async Task<RequestSlotResultDto> RequestSlotAsync(string userKey)
        {
            RequestSlotResultDto requestSlotResult = null;

            try
            {
                var savedRequestDto = await GetCurrentRequestSlotDtoAsync();
                var deviceId = savedRequestDto?.Device?.Id ?? Guid.NewGuid().ToString(); // When built from a request saved, devide device Id is already set

                var isTrackingAllowed = (await UserSettings.GetCurrentSettingsAsync(userKey).NoSync()).IsTrackingAllowed;
                var newRequestSlotDto = BuildCurrentRequestSlotDto(deviceId, isTrackingAllowed);

                // Saved before the network call, so the device id persists even if the request
                // fails and gets reused on the next attempt.
                await newRequestSlotDto.Save();

                requestSlotResult = await new RequestSlotService(deviceId).RequestSlotAsync(newRequestSlotDto);
            }
            catch (Exception)
            {}

            return requestSlotResult;
        }
    }
}
