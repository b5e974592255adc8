/*
 * A serializable professional client whose Clone makes a new instance with the same Id, then fills
 * it through Copy, which hands all the work to the base class.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
	[Serializable]
	public class Gestionnaire : ProfessionalClient, ICloneable<Gestionnaire>, ICopyable<Gestionnaire>
	{
		public Gestionnaire() : base() { }

		public Gestionnaire(string id) : base(id) { }

		/// <summary>
		/// Because this is declared new, it hides the base Clone rather than overriding it, so a
		/// call through a base-typed reference runs the base version.
		/// </summary>
		public new Gestionnaire Clone()
		{
			Gestionnaire newCopy = new Gestionnaire(Id);

			newCopy.Copy(this);

			return newCopy;
		}

		public void Copy(Gestionnaire otherClient)
		{
			base.Copy(otherClient);
		}
	}
}
