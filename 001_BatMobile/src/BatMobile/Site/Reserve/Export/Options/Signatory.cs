namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Represents the signatory type of the field.
	/// </summary>
	public enum Signatory
	{
		/// <summary>
		/// Party that signs the field.
		/// </summary>
		PropertyManagementCompany,
		CoOwnershipBoard,
		VendorCompany
	}
}
