using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
	/// <summary>
	/// Modes of date displaying.
	/// </summary>
	[Serializable]
	public enum DateModes
	{
		/// <summary>
		/// Unknown mode.
		/// </summary>
		Unknown,

		/// <summary>
		/// Mode with date and hour.
		/// </summary>
		Date,

		/// <summary>
		/// The date is still to be defined.
		/// </summary>
		ToBeDefined,

		/// <summary>
		/// No date is kept.
		/// </summary>
		NoDate
	}
}
