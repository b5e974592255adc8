/*
 * Outcomes of a GED export: success, an unknown error, or two named rejections.
 */
namespace BatMobile.Site.GED.Import
{
	public enum GEDExportResult
	{
		Successful,
		UnknownError,
		NOT_COMPATIBLE_JOB,
		EXISTING_JOB_DOC,
    }
}
