/*
 * Maps ResourceType values to and from the lowercase names used as link hosts.
 */
namespace BatMobile.ResourceNavigation
{
	public static class ResourceTypeExtension
	{
		public const string SUPPORT_UPLOAD    = "supportupload";
		public const string SUPPORT_DOWNLOAD  = "supportdownload";
		public const string PART_NAVIGATION   = "partnavigation";

		/// <summary>
		/// Written as type.ToString(), the call resolves to the instance Enum.ToString, so this
		/// must be called as ResourceTypeExtension.ToString(type); unlisted types give null.
		/// </summary>
		public static string ToString(this ResourceType type)
		{
			switch (type)
			{
				case ResourceType.SupportUpload:
					return SUPPORT_UPLOAD;
				case ResourceType.SupportDownload:
					return SUPPORT_DOWNLOAD;
				case ResourceType.PartNavigation:
					return PART_NAVIGATION;
				default:
					return null;
			}
		}

		/// <summary>
		/// Exact, case-sensitive match; unknown names give Undefined.
		/// </summary>
		public static ResourceType ResourceTypeFromName(string name)
		{
			switch (name)
			{
				case SUPPORT_UPLOAD:
					return ResourceType.SupportUpload;
				case SUPPORT_DOWNLOAD:
					return ResourceType.SupportDownload;
				case PART_NAVIGATION:
					return ResourceType.PartNavigation;
				default:
					return ResourceType.Undefined;
			}
		}

	}
}
