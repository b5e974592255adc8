/*
 * The kinds of space that space selection distinguishes: BELNEREL and LICENCES.
 */
namespace BatMobile.Skeleton.Spaces
{
	public enum SpaceType
	{
		BELNEREL,
		LICENCES
	}

}
