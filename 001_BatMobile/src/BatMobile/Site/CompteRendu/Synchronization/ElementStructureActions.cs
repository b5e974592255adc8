/*
 * Changes to a minute's element structure during synchronization: add or remove.
 */
namespace BatMobile.Site.CompteRendu.Synchronization
{
	public enum ElementStructureActions
	{
		Add,
		Remove
	}
}
