using System.Collections.Generic;

namespace BatMobile.Services.DeviceInfos
{
	/// <summary>
	/// A service for native informations about device.
	/// </summary>
	public interface IDeviceInfos
	{
		/// <summary>
		/// Gets informations about device's storages.
		/// </summary>
		List<StorageInfo> PlatformGetStorageInfos();

		/// <summary>
		/// Gets a model name for the device's CPU.
		/// </summary>
		string PlatformGetCpuModel();

		/// <summary>
		/// Gets device's memory capacity.
		/// </summary>
		long? PlatformGetMemoryCapacity();

		/// <summary>
		/// Gets device's model name.
		/// </summary>
		string PlatformGetModelName();
	}
}
