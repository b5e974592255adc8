/*
 * Keeps a short list of copied audit elements for later pasting, newest first and capped in size.
 * In the database, the list is stored as one serialized string. BeforeSaving fills
 * AuditElementsBlob from the list and Initialize rebuilds the list from it, so the blob is current
 * only after BeforeSaving has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Audit.Elements.Copy
{
	/// <summary>
	/// Une liste d'éléments d'audit mis de coté en cache pour copie ultérieure
	/// </summary>
	[Serializable]
	[DatabaseTable (DatabaseTableType.Standard)]
	[SiteTable]
	public class CachedAuditElements: ISavable
	{
		public static string Prefix = "CachedAuditElements";
		/// <summary>
		/// This is the upper bound on stored copies. Once the list holds this many, AddElement
		/// drops the oldest one.
		/// </summary>
		static readonly int _maxElementsCount = 10;

		[Column ("AuditElementsBlob")]
		[JsonIgnore]
		public string AuditElementsBlob { get; set; }

		/// <summary>
		/// The list is written to JSON under "AuditElements" but is not a SQLite column. The
		/// database copy lives in AuditElementsBlob instead.
		/// </summary>
		[JsonProperty ("AuditElements")]
		[Ignore]
		protected List<AuditElementBase> _auditElements { get; set; }
		[JsonIgnore]
		public IEnumerable<AuditElementBase> AuditElements { get { return _auditElements; } }
		/// <summary>
		/// Id du chantier ou du lot contenant, avec le prefix ajouté
		/// </summary>
		public string IdRoot { get; set; }
		[PrimaryKey]
		public string Id { get; set; }

		public CachedAuditElements ()
		{
			_auditElements = new List<AuditElementBase> ();
			SerializationCache.Instance.AddObject (Id, this);
		}

		public CachedAuditElements (string idRoot, string id)
		{
			_auditElements = new List<AuditElementBase> ();
			IdRoot = idRoot;
			Id = id;
			SerializationCache.Instance.AddObject (Id, this);
		}

		/// <summary>
		/// Removes the last entry, which is the oldest because new copies go to index 0. Returns
		/// whether one was removed.
		/// </summary>
		protected bool RemoveLastElementIfNeeded ()
		{
			if (_auditElements.Count >= _maxElementsCount) {
				_auditElements.Remove (_auditElements.Last ());
				return true;
			}
			return false;
		}

		public void AddElement (AuditElementBase element)
		{
			if (element != null) {
				AuditElementBase copy = element.Copy ();
				// Removing before inserting keeps the count at the cap. With 10 stored, the last
				// is dropped (9 left) and the new copy goes to the front (10 again). Null input is
				// ignored.
				RemoveLastElementIfNeeded ();
				_auditElements.Insert (0, copy);
			}
		}

		public bool RemoveElement (AuditElementBase element)
		{
			if (element != null) {
				return _auditElements.Remove (element);
			}
			return false;
		}

		/// <summary>
		/// Supprime tous les élements contenus dans le cache
		/// </summary>
		public void RemoveAllElements ()
		{
			_auditElements.Clear ();
		}

		public async Task BeforeSaving (ISerializer serializer)
		{
			AuditElementsBlob = await serializer.SerializeAsync (_auditElements).NoSync ();
		}

		public async Task Initialize (ISerializer serializer)
		{
			var des = await serializer.DeserializeFromInternalObjectAsync<List<AuditElementBase>> (AuditElementsBlob).NoSync ();
			// A null result leaves an empty list, so AuditElements does not yield null after
			// initialization.
			if (des != null) {
				_auditElements = des;
			} else {
				_auditElements = new List<AuditElementBase> ();
			}
		}

		public virtual async Task Save ()
		{
			// Without an Id there is no primary key, so nothing is saved.
			if (!string.IsNullOrWhiteSpace (Id)) {
				await GenericSaver.Save (this).NoSync ();
			}
		}

		/// <summary>
		/// Enregistre les informations pour import
		/// </summary>
		public virtual async Task SaveForImport ()
		{
			if (!string.IsNullOrWhiteSpace (Id)) {
				await GenericSaver.SaveForImport (this).NoSync ();
			}
		}
	}
}
