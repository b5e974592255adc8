/*
 * Holds a labelled number (Intitule and Value) with clone and copy support, plus an equality
 * comparer that matches numbers on both fields.
 */
using System;
using System.Collections.Generic;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Obvobex.Bien
{
	[Serializable]
	public class Numero : ICloneable<Numero>, ICopyable<Numero>
	{
		#region Properties

		public string Intitule { get; set; }
		public string Value { get; set; }

		#endregion

		public Numero Clone()
		{
			Numero numero = new Numero();
			numero.Copy( this );
			return numero;
		}

		public void Copy( Numero otherNumero )
		{
			Intitule = otherNumero.Intitule;
			Value = otherNumero.Value;
		}

		public bool IsEmpty() => string.IsNullOrWhiteSpace( Intitule ) && string.IsNullOrWhiteSpace( Value );

		/// <summary>
		/// Matches on Intitule alone and ignores Value, unlike NumeroComparer.
		/// </summary>
		public bool HasSameKey( Numero otherNumero ) => string.Equals( Intitule, otherNumero.Intitule );
		
	}

	public class NumeroComparer : EqualityComparer<Numero>
	{
		public override bool Equals( Numero x, Numero y )
		{
			return string.Equals( x.Intitule, y.Intitule ) &&
				string.Equals( x.Value, y.Value );
		}

		public override int GetHashCode( Numero obj )
		{
			// Hashes by label length, which stays consistent with Equals because equal items share
			// the same Intitule; "A" and "B" both hash to 1, and Equals then tells them apart.
			return ( obj.Intitule != null ? obj.Intitule.Length : 0 );
		}
	}
}
