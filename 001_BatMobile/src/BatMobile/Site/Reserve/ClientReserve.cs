/*
 * Holds a client reserve record that is stored both as a database row and as JSON. Its
 * question/answer dictionary is kept out of the table by [Ignore] and travels in a string blob
 * column instead. BeforeSaving must run before a write so the blob reflects the dictionary, and
 * Initialize must run after a read to rebuild the dictionary from that blob. The web-service path
 * is built from IdPlan and the Id with its Prefix stripped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SQLite;

using Newtonsoft.Json;

using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Serialization;

namespace BatMobile.Site.Reserve
{
	[Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ClientReserve : DocumentBase, IAncestorChild, IReserveSignaturable
	{
        #region Constructors

        public ClientReserve()
        {
        }

        /// <summary>
        /// The idAbstractProject argument is stored as IdPlan, which later forms the plan segment
        /// of the web-service URI.
        /// </summary>
        public ClientReserve(string id, string idRoot, string idAbstractProject) : base(id)
		{
			IdRoot = idRoot;
			IdPlan = idAbstractProject;
			QuestionsReponses = new Dictionary<string, string>();
		}

		#endregion

		#region Life

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
		{
			// Runtime deserialization can leave the dictionary null, so an empty one is put in its
			// place.
			QuestionsReponses = QuestionsReponses ?? new Dictionary<string, string>();
		}

		#endregion

		#region Properties

		[Column("IdRoot")]
		[JsonProperty("IdRoot")]
		public string IdRoot { get; set; }

		public string IdPlan { get; set; }

		public string Intitule { get; set; }

		public string Investigations { get; set; }


		public DateTime? DateApparition { get; set; }


		/// <summary>
		/// Only up to date after BeforeSaving has run, since nothing else writes it here.
		/// </summary>
		[Column("QuestionsReponsesBlob")]
		[JsonIgnore]
		public string QuestionsReponsesBlob { get; set; }

		[Ignore]
        [JsonProperty("QuestionsReponses", TypeNameHandling = TypeNameHandling.None)]
		public Dictionary<string, string> QuestionsReponses { get; set; }


		public bool HasQuitus { get; set; }
		public string QuitusIdentite { get; set; }
		public string QuitusObservation { get; set; }
		public DateTime? QuitusDate { get; set; }

		public string Signature { get; set; }
		#endregion


		#region Service Methods

		/// <summary>
		/// Its length decides how many leading characters GetWebServiceRelativeURI cuts from Id.
		/// </summary>
		public static string Prefix = "Client";

		public override async Task BeforeSaving(ISerializer serializer)
		{
			await base.BeforeSaving(serializer);

			var customSerializerSettings = serializer.BuildDefaultSerializerSettings();

			// This serialization of the dictionary uses TypeNameHandling.Auto.
			customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

			QuestionsReponsesBlob = await serializer.SerializeAsync(QuestionsReponses, customSerializerSettings);
		}

		public override async Task Initialize(ISerializer serializer)
		{
			await base.Initialize(serializer);

            var questionsReponses = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(QuestionsReponsesBlob);
            // A null result, for instance from an empty blob, becomes an empty dictionary, so
            // QuestionsReponses is not null after Initialize.
            QuestionsReponses = questionsReponses ?? new Dictionary<string, string>();
		}

        #endregion

        #region DocumentBase Implementation

        /// <summary>
        /// Assumes Id is at least Prefix.Length characters long: an Id of "Client42" gives
        /// "/plans/{IdPlan}/nonconformites/42/client/".
        /// </summary>
        public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("/plans/", IdPlan, "/nonconformites/", Id.Substring(Prefix.Length), "/client/");

        public override DocumentBaseService GetDocumentService() => new ClientReservesService(this);

        #endregion

        #region IAncestorChild Implementation

        /// <summary>
        /// The ancestor is the record named by IdRoot, not the plan.
        /// </summary>
        public string GetAncestorId() => IdRoot;

        #endregion
    }
}
