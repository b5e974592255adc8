using Newtonsoft.Json;
using System;

namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Represents the contractor type for which the report will be generated.
	/// </summary>
	[Serializable]
	public enum ContractorType
	{
		/// <summary>
		/// The building owner.
		/// </summary>
		ProjectOwner,

		/// <summary>
		/// The project manager.
		/// </summary>
		ProjectManager,

		/// <summary>
		/// General contractor for all the sub-contractors.
		/// </summary>
		GeneralContractor
	}
}
