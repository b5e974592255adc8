/*
 * Records the unsent edits to one plan's information and stores them as a single local database
 * row keyed by plan. Simple field edits go into a name-to-value dictionary, and edits to files,
 * annexed lots, extra info, handed-over items, owners, tenants and managers go into lists pairing
 * an item with an HttpMethod. The database cannot hold these collections directly, so BeforeSaving
 * turns each one into a JSON string column and Initialize rebuilds them from those strings. Each
 * Change method keeps at most one entry per item, so the latest call replaces earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Obvobex.Synchronization
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class PlanInfosChanges : ISavable
	{
		/// <summary>
		/// Joined with PlanId to build the primary key, so each plan has at most one row.
		/// </summary>
		public static readonly string Prefix = nameof(PlanInfosChanges);
		
		/// <summary>
		/// Id is always computed, and the empty setter throws away any value given to it, so a
		/// loaded row keeps the key its PlanId implies. For example, PlanId "P1" gives Id
		/// "PlanInfosChangesP1".
		/// </summary>
		[PrimaryKey]
		public string Id { get => Prefix + PlanId; set{} }
        
		
		[JsonProperty] public string ChantierId { get; set; }
		[JsonProperty] public string PlanId { get; set; }
		
        
        /// <summary>
        /// Each collection below has a string column paired with it. The column holds the
        /// collection's JSON, written in BeforeSaving and read back in Initialize, while the
        /// collection itself is marked Ignore for the database.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(InfosChangesBlob))]
        public string InfosChangesBlob { get; set; }
        
        /// <summary>
        /// TypeNameHandling.None applies only when this object is itself converted to JSON. The
        /// database string is written with the Auto settings built in BeforeSaving.
        /// </summary>
        [JsonProperty(nameof(InfosChanges), TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public Dictionary<string, object> InfosChanges { get; protected set; }
        
        
        [JsonIgnore]
        [Column(nameof(AppelFondsFinalChangesBlob))]
        public string AppelFondsFinalChangesBlob { get; set; }
        
        /// <summary>
        /// Each entry pairs an item with the HttpMethod recorded for it in the Change method.
        /// </summary>
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<string, HttpMethod>> AppelFondsFinalChanges { get; protected set; }
        
        
        [JsonIgnore]
        [Column(nameof(BiensAnnexesChangesBlob))]
        public string BiensAnnexesChangesBlob { get; set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<Numero, HttpMethod>> BiensAnnexesChanges { get; protected set; }
        
        
        [JsonIgnore]
        [Column(nameof(InfosComplementairesChangesBlob))]
        public string InfosComplementairesChangesBlob { get; set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<InfoComplementaire, HttpMethod>> InfosComplementairesChanges { get; protected set; }
        
        
        [JsonIgnore]
        [Column(nameof(ElementRemisChangesBlob))]
        public string ElementRemisChangesBlob { get; set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<ElementRemis.ElementRemis, HttpMethod>> ElementsRemisChanges { get; protected set; }
        
        
        /// <summary>
        /// The owner and tenant lists both use Client, but each is stored in its own column.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(ProprietairesChangesBlob))]
        public string ProprietairesChangesBlob { get; set; }
        
        [JsonIgnore]
        [Column(nameof(LocatairesChangesBlob))]
        public string LocatairesChangesBlob { get; set; }
        
        [JsonIgnore]
        [Column(nameof(GestionnairesChangesBlob))]
        public string GestionnairesChangesBlob { get; set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<Client, HttpMethod>> ProprietairesChanges { get; protected set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<Client, HttpMethod>> LocatairesChanges { get; protected set; }
        
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<Gestionnaire, HttpMethod>> GestionnairesChanges { get; protected set; }
        
        /// <summary>
        /// The collections stay null here until Initialize runs. Initialize must therefore be
        /// called before PutInfo, any Change method or ClearChanges.
        /// </summary>
        public PlanInfosChanges()
		{
			// Nécessaire pour la désérialisation.
		}
		
		/// <summary>
		/// PlanId must be set before the cache registration below, because Id is built from it. All
		/// eight collections start empty.
		/// </summary>
		public PlanInfosChanges(string id, string chantierId, string planId)
		{
			ChantierId = chantierId;
			PlanId = planId;

			InfosChanges = new Dictionary<string, object>();
			ProprietairesChanges = new List<KeyValuePair<Client, HttpMethod>>();
			LocatairesChanges = new List<KeyValuePair<Client, HttpMethod>>();
			GestionnairesChanges = new List<KeyValuePair<Gestionnaire, HttpMethod>>();
			BiensAnnexesChanges = new List<KeyValuePair<Numero, HttpMethod>>();
			ElementsRemisChanges = new List<KeyValuePair<ElementRemis.ElementRemis, HttpMethod>>();
			InfosComplementairesChanges = new List<KeyValuePair<InfoComplementaire, HttpMethod>>();
			AppelFondsFinalChanges = new List<KeyValuePair<string, HttpMethod>>();

		    SerializationCache.Instance.AddObject(Id, this);
		}

		/// <summary>
		/// The indexer overwrites, so a second PutInfo with the same propertyName keeps only the
		/// newer value.
		/// </summary>
		public void PutInfo(string propertyName, object value)
		{
			InfosChanges[propertyName] = value;
		}
		
		/// <summary>
		/// Clearing first means the list never holds more than one entry, the last path and method
		/// given.
		/// </summary>
		public void ChangeAppelFondsFinal(string filePath, HttpMethod httpMethod)
		{
			AppelFondsFinalChanges.Clear();
			AppelFondsFinalChanges.Add(new KeyValuePair<string, HttpMethod>(filePath, httpMethod));
		}
		
		/// <summary>
		/// Removing every entry whose key HasSameKey the incoming item keeps one entry per key. For
		/// example, a call with Post and then a call with Put for the same lot leaves a single pair
		/// holding a Clone() of the second item with Put.
		/// </summary>
		public void ChangeBienAnnexe(Numero bienAnnexe, HttpMethod httpMethod)
		{
			BiensAnnexesChanges.RemoveAll(p => p.Key.HasSameKey(bienAnnexe));
			BiensAnnexesChanges.Add(new KeyValuePair<Numero, HttpMethod>(bienAnnexe.Clone(), httpMethod));
		}
		
		public void ChangeInfoComplementaire(InfoComplementaire infoComplementaire, HttpMethod httpMethod)
		{
			InfosComplementairesChanges.RemoveAll(p => p.Key.HasSameKey(infoComplementaire));
			InfosComplementairesChanges.Add(new KeyValuePair<InfoComplementaire, HttpMethod>(infoComplementaire.Clone(), httpMethod));
		}

        public void ChangeElementRemis(ElementRemis.ElementRemis elementRemis, HttpMethod httpMethod)
		{
			ElementsRemisChanges.RemoveAll(p => p.Key.HasSameKey(elementRemis));
			ElementsRemisChanges.Add(new KeyValuePair<ElementRemis.ElementRemis, HttpMethod>(elementRemis.Clone(), httpMethod));
		}
		
		/// <summary>
		/// The owner, tenant and manager lists match existing entries with Equals rather than
		/// HasSameKey, so whatever Equals compares decides which entry is replaced.
		/// </summary>
		public void ChangeProprietaire(Client client, HttpMethod httpMethod)
		{
			ProprietairesChanges.RemoveAll(p => p.Key.Equals(client));
			ProprietairesChanges.Add(new KeyValuePair<Client, HttpMethod>(client.Clone(), httpMethod));
		}
		
		public void ChangeLocataire(Client client, HttpMethod httpMethod)
		{
			LocatairesChanges.RemoveAll(p => p.Key.Equals(client));
			LocatairesChanges.Add(new KeyValuePair<Client, HttpMethod>(client.Clone(), httpMethod));
		}
		
		public void ChangeGestionnaire(Gestionnaire client, HttpMethod httpMethod)
		{
			GestionnairesChanges.RemoveAll(p => p.Key.Equals(client));
			GestionnairesChanges.Add(new KeyValuePair<Gestionnaire, HttpMethod>(client.Clone(), httpMethod));
		}

		/// <summary>
		/// Empties the collections in place. The string columns keep their old JSON until the next
		/// BeforeSaving call.
		/// </summary>
		public void ClearChanges()
		{
			InfosChanges.Clear();
			ProprietairesChanges.Clear();
			LocatairesChanges.Clear();
			GestionnairesChanges.Clear();
			BiensAnnexesChanges.Clear();
			ElementsRemisChanges.Clear();
			InfosComplementairesChanges.Clear();
			AppelFondsFinalChanges.Clear();
		}
		
		/// <summary>
		/// The order of calls is BeforeSaving, then the database write. Any collection changed
		/// after serialization is not written. Auto settings add type names where a value's runtime
		/// type differs from its declared type, such as the object values in InfosChanges.
		/// </summary>
		public async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
		{
            var defaultSerializerSettings = serializer.BuildDefaultSerializerSettings();
            defaultSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            
            InfosChangesBlob = await serializer.SerializeAsync(InfosChanges, defaultSerializerSettings).NoSync();
            
            AppelFondsFinalChangesBlob = await serializer.SerializeAsync(AppelFondsFinalChanges, defaultSerializerSettings).NoSync();
            
            BiensAnnexesChangesBlob = await serializer.SerializeAsync(BiensAnnexesChanges, defaultSerializerSettings).NoSync();
            
            InfosComplementairesChangesBlob = await serializer.SerializeAsync(InfosComplementairesChanges, defaultSerializerSettings).NoSync();
            
            ElementRemisChangesBlob = await serializer.SerializeAsync(ElementsRemisChanges, defaultSerializerSettings).NoSync();
            
            ProprietairesChangesBlob = await serializer.SerializeAsync(ProprietairesChanges, defaultSerializerSettings).NoSync();
            
            LocatairesChangesBlob = await serializer.SerializeAsync(LocatairesChanges, defaultSerializerSettings).NoSync();
            
            GestionnairesChangesBlob = await serializer.SerializeAsync(GestionnairesChanges, defaultSerializerSettings).NoSync();
		}

		/// <summary>
		/// The reverse of BeforeSaving. If deserialization returns null, for example for a row
		/// whose column was never filled, the collection becomes empty rather than null.
		/// </summary>
		public async Task Initialize(SDK.Serialization.ISerializer serializer)
		{
			var infosChanges = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, object>>(InfosChangesBlob).NoSync();
			InfosChanges = infosChanges ?? new Dictionary<string, object>();
			
			var appelFondsFinalChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<string, HttpMethod>>>(AppelFondsFinalChangesBlob).NoSync();
			AppelFondsFinalChanges = appelFondsFinalChanges ?? new List<KeyValuePair<string, HttpMethod>>();
			
			var biensAnnexesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<Numero, HttpMethod>>>(BiensAnnexesChangesBlob).NoSync();
			BiensAnnexesChanges = biensAnnexesChanges ?? new List<KeyValuePair<Numero, HttpMethod>>();
			
			var infosComplementairesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<InfoComplementaire, HttpMethod>>>(InfosComplementairesChangesBlob).NoSync();
			InfosComplementairesChanges = infosComplementairesChanges ?? new List<KeyValuePair<InfoComplementaire, HttpMethod>>();
			
			var elementRemisChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<ElementRemis.ElementRemis, HttpMethod>>>(ElementRemisChangesBlob).NoSync();
			ElementsRemisChanges = elementRemisChanges ?? new List<KeyValuePair<ElementRemis.ElementRemis, HttpMethod>>();
			
			var proprietairesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<Client, HttpMethod>>>(ProprietairesChangesBlob).NoSync();
			ProprietairesChanges = proprietairesChanges ?? new List<KeyValuePair<Client, HttpMethod>>();
			
			var locatairesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<Client, HttpMethod>>>(LocatairesChangesBlob).NoSync();
			LocatairesChanges = locatairesChanges ?? new List<KeyValuePair<Client, HttpMethod>>();
			
			var gestionnairesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<Gestionnaire, HttpMethod>>>(GestionnairesChangesBlob).NoSync();
			GestionnairesChanges = gestionnairesChanges ?? new List<KeyValuePair<Gestionnaire, HttpMethod>>();
		}

		/// <summary>
		/// Both save methods go through GenericSaver.SaveForImport, so they behave the same.
		/// </summary>
		public async Task Save()
		{
			await GenericSaver.SaveForImport(this).NoSync();
		}

		public async Task SaveForImport()
		{
			await GenericSaver.SaveForImport(this).NoSync();
		}
	}
}
