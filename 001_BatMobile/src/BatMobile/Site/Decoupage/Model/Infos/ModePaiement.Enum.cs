/*
 * Payment modes marked [Serializable] so they can be serialized with their model.
 */
using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
	[Serializable]
	public enum ModePaiement
	{
		CHEQUE,
		VIREMENT,
		OTHER
	}
}
