namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// The android feature from where a user launched the report.
	/// In, android each feature have a differents sorts, filters and reports generation.
	/// </summary>
	public enum ReportRequestSource
	{
		/// <summary>
		/// The source is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// The report is launched from the section.
		/// </summary>
		Section,

		/// <summary>
		/// The report is launched from the plan.
		/// </summary>
		Plan,

		/// <summary>
		/// The report is launched from the reserves list.
		/// </summary>
		List,

		/// <summary>
		/// The report is launched from the defect.
		/// </summary>
		Defect
	}
}
