/*
 * Holds a contact's identity, phone, email and company fields, stored in a standard table and
 * served by the "contacts" web service route. Both constructors set IsEnabled to true.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using SQLite;
using System;
using Newtonsoft.Json;
using PCLStorage;
using System.ComponentModel;

namespace BatMobile.Referentiel.Contact
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class Contact : SingleIllustratedDocumentBase
	{

		#region Property(ies)

		public string Nom { get; set; }

		public string Prenom { get; set; }

		public ContactCivilite ContactCivilite { get; set; }

		public string Email { get; set; }

		public string Telephone { get; set; }

		public string Mobile { get; set; }

		public string Fax { get; set; }

		public string Fonction { get; set; }

		public string EntrepriseId { get; set; }


        [DefaultValue(true)]
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Excluded from JSON and from the SQLite columns and recomputed on each read, so a null
		/// Prenom gives a leading space before Nom.
		/// </summary>
		[JsonIgnore, Ignore]
		public string Label => (Prenom + " " + Nom);

		#endregion Property(ies)

		public Contact()
			: base()
		{
			IsEnabled = true;
		}

		public Contact(string id)
			: base(id)
		{
			IsEnabled = true;
		}

		#region Methode(s)

		/// <summary>
		/// Only Mobile and Telephone count; Fax and whitespace-only values do not.
		/// </summary>
		public bool HasAvailablePhoneNumber() => !string.IsNullOrWhiteSpace(Mobile) || !string.IsNullOrWhiteSpace(Telephone);

		public override string GetWebServiceRelativeURI() => "contacts";

		#endregion Methode(s)
	}
}
