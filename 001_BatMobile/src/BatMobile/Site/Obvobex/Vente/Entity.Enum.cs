/*
 * Serializable legal entity forms, with OTHER for any form not listed.
 */
using System;
using BatMobile.Site.Decoupage.Model.Infos;
using Newtonsoft.Json;

namespace BatMobile.Site.Obvobex.Vente
{
	[Serializable]
	public enum Entity
	{
		SCCV,
		EURL,
		SARL,
		OTHER
	}
}
