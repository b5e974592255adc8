/*
 * Changes to minute sections during synchronization: remove, move or add.
 */
namespace BatMobile.Site.CompteRendu.Synchronization
{
	public enum SectionStructureActions
	{
		Remove,
		Move,
		Add
	}
}
