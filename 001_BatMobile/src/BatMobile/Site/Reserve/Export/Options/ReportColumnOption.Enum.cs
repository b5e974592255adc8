namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Enumerates the list of possible columns to be used in the export.
	/// </summary>
	public enum ReportColumnOption
	{
		/// <summary>
		/// None is value 0, so an unset column field means no column.
		/// </summary>
		None,
		Site,
		Module,
		Number,
		Photo,
		Photos,
		Plan,
		SubcontractorObservations,
		Reminders,
		Emetteur,
		CreationDate,
		CorrectionDate,
		ValidationDate,
		EditionDate,
		LastEditor,
		ObvobexSignalement,
		State,
		NextContributor,
		LotEntreprise,
		Zone,
		Comments,
	}
}
