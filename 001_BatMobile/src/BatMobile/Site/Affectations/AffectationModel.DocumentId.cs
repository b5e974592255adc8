/*
 * Ties a set of affectations to one chantier; its document id is Prefix followed by the chantier
 * id, so chantier "42" gives "Affectations42", the value GetDocumentId returns.
 */
using BatMobile.Database;
using Newtonsoft.Json;
using System;

namespace BatMobile.Site.Affectations
{
	[DatabaseTable(DatabaseTableType.Standard)]
	public partial class AffectationModel : AffectationBase
	{
		#region Properties

		[JsonProperty("chantierId")]
		public string ChantierId { get; set; }

		#endregion

		#region Constructors

		public AffectationModel()
		{ }

		[JsonConstructor]
		public AffectationModel(string chantierId, string id) : base(id)
		{
			ChantierId = chantierId;
			Id = Prefix + chantierId;
		}

		#endregion

		public static string GetDocumentId(string idRoot)
		{
			return Prefix + idRoot;
		}
	}
}
