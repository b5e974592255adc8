namespace BatMobile.Services.DeviceInfos
{
	/// <summary>
	/// Sizes of a device's storage, in bytes.
	/// </summary>
	public class StorageInfo
	{
		public ulong TotalBytes { get; }

		public ulong FreeBytes { get; }

		public ulong UsedBytes { get; }

		public StorageType Type { get; }

		public StorageInfo(ulong totalBytes, ulong freeBytes, ulong usedBytes, StorageType type)
		{
			TotalBytes = totalBytes;
			FreeBytes = freeBytes;
			UsedBytes = usedBytes;
			Type = type;
		}
	}
}
