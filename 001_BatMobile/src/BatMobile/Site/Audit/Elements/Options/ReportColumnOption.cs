/*
 * Columns that an audit element report may include, or None.
 */
namespace BatMobile.Site.Audit.Elements.Options
{
	public enum ReportColumnOption
	{
		None,
		Number,
		Photo,
		Photos,
		Plan,
		Group,
		Form,
		Type,
		Measure,
		Emetteur,
		CreationDate,
		State,
		LotEntreprise
	}
}
