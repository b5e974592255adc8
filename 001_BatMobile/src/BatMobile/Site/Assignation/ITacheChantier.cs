using BatMobile.Site.Models;

namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// A work type of the project. Num and Nom can be set, while Id and Label are read-only.
	/// </summary>
	public interface ITacheChantier
    {
        /// <summary>
        /// REST document ID of the chantier task.
        /// </summary>
        string Id { get; }

		/// <summary>
		/// Index of this work type of the project.
		/// </summary>
		string Num { get; set; }

		/// <summary>
		/// Name of this work type of the project.
		/// </summary>
		string Nom { get; set; }

		/// <summary>
		/// The label to display to users.
		/// </summary>
		string Label { get; }

		/// <summary>
		/// The indications to possible groups of reserves for the concerned lots are used as help and to group together the
		/// reserves of the same lots of work on the sites or chantiers
		/// </summary>
		ReserveTypeGroupModel ReserveTypeGroup { get; }
	}

}
