/*
 * Turns a DateModes value into display text: ToBeDefined yields its business wording, and any
 * other mode yields an empty string.
 */
namespace BatMobile.Site.Decoupage.Model.Infos
{
	public static class DateModesExtensions
	{
		public static string ValueToString(this DateModes mode)
		{
			switch (mode)
			{
				case DateModes.ToBeDefined: return Wording.Business.toBeDefined;
				default: return string.Empty;
			}
		}
	}
}
