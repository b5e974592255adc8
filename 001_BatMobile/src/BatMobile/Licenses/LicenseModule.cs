/*
 * Licensable modules of the app, each named by a short code.
 */
namespace BatMobile.Licenses
{
	public enum LicenseModule
	{
		ST,
		OPR,
		OBVOBEX,
		GDC,
		GED,
		CR,
		BER,
		Montage,
		BIM,
		Audit
	}
}
