namespace BatMobile.Site.Obvobex.Statut
{
	/// <summary>
	/// Enumerates possible migration statuses.
	/// </summary>
	public enum MigrationStatus
	{
		/// <summary>
		/// No migration has occurred between OPR and OBVOBEX.
		/// </summary>
		None,

		/// <summary>
		/// A site created in OPR has been migrated in OBVOBEX.
		/// </summary>
		OprToObvobex,

		/// <summary>
		/// A site created in OBVOBEX has been migrated in OPR.
		/// </summary>
		ObvobexToOpr
	}
}
