/*
 * Outcome of choosing a space: none yet, cancelled, or selected.
 */
namespace BatMobile.Skeleton.Spaces
{
	public enum SpaceSelectionState
	{
		None,
		Cancel,
		Selected
	}
}
