/*
 * Serializable set of contact civility values, each pinned to an explicit number from zero to
 * four.
 */
using System;

namespace BatMobile.Referentiel.Contact
{
	[Serializable]
	public enum ContactCivilite
	{
		Mr = 0,
		Mrs = 1,
		MrAndMrs = 2,
		Other = 3,
		Nothing = 4
	}
}
