/*
 * Serializable license kind, one of the three codes A, DA or C.
 */
using System;

namespace BatMobile.Licenses.Dto
{
	[Serializable]
	public enum LicenseType
	{
		A,
		DA,
		C
	}
}
