using System.Collections.Generic;
using Xamarin.Forms;

namespace BatMobile.Services.DeviceInfos
{
	/// <summary>
	/// Native informations about the device, read through the platform's IDeviceInfos.
	/// </summary>
	public static class DeviceInfoServices
	{
		private static IDeviceInfos Platform => DependencyService.Get<IDeviceInfos>();

		public static string GetModelName() => Platform.PlatformGetModelName();

		public static string GetCpuModel() => Platform.PlatformGetCpuModel();

		/// <summary>
		/// Total RAM in bytes; 0 when the platform can't tell.
		/// </summary>
		public static long GetRamBytes() => Platform.PlatformGetMemoryCapacity() ?? 0;

		public static List<StorageInfo> GetStorageInformation() => Platform.PlatformGetStorageInfos();
	}
}
