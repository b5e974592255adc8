namespace BatMobile.Skeleton.Framework
{
	/// <summary>
	/// Orientations of a page.
	/// </summary>
	public enum PageOrientation
	{
		/// <summary>
		/// Horizontal orientation.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Vertical orientation.
		/// </summary>
		Vertical,
	}
}
