
namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
	/// <summary>
	/// Fixes an issue with the previous Android implementation of the Next Contributor state.
	/// </summary>
	public enum NextContributorState
	{
		/// <summary>
		/// None is value 0, so it is what an unset state holds.
		/// </summary>
		None,
		MeAndMyCompany,
		Other
	}

}
