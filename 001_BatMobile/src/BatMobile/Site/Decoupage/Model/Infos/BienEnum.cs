/*
 * Serializable six-member enum; APARTEMENT is 0 and the default value.
 */
using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    [Serializable]
    public enum BienEnum
    {
        APARTEMENT,
		MAISON,
		OTHER,
		PARTIES_COMMUNES,
		LOCAL_COMMERCIAL,
		BUREAUX
	}
}
