/*
 * Serializable model whose only data is the string Nom.
 */
using System;
using BatMobile.Site.Models;

namespace BatMobile.Site.Models
{
	[Serializable]
	public class ReserveType
    {
		public string Nom { get; set; }
	}
}
