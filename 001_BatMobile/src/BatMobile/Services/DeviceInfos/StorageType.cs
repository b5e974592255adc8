namespace BatMobile.Services.DeviceInfos
{
	/// <summary>
	/// A type of memory from a storage.
	/// </summary>
	public enum StorageType
	{
		/// <summary>
		/// An unknown type of storage.
		/// </summary>
		Unknown,

		/// <summary>
		/// An internal storage.
		/// </summary>
		Internal,

		/// <summary>
		/// An external storage.
		/// </summary>
		External,
	}
}
