/*
 * Sections a minute export may contain, from front page to annexes.
 */
namespace BatMobile.Site.CompteRendu.Export.Options
{
	public enum Section
	{
		FrontPage,
		NextReunion,
		Presences,
		General,
		Coordination,
		SuiviLot,
        Annexes
    }
}
