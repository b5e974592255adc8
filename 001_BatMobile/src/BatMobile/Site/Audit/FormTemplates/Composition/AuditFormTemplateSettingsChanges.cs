/*
 * Collects, per audit module id, the form template ids that were added and removed for a root id.
 * The record saves itself through the import path after each change. Both dictionaries are stored
 * as JSON string columns: BeforeSaving writes them and Initialize restores them. Each constructor
 * also registers the instance in SerializationCache under its Id.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class AuditFormTemplateSettingsChanges : ISavable
	{
		public string IdRoot { get; set; }

		[PrimaryKey]
		public string Id { get; set; }

		[JsonIgnore, Column("AddedAuditFormsBlob")]
		public string AddedAuditFormsBlob { get; set; }

		[JsonProperty("AddedAuditForms", TypeNameHandling = TypeNameHandling.None), Ignore]
		public Dictionary<string, List<string>> AddedAuditForms { get; set; }

		[JsonIgnore, Column("RemovedAuditFormsBlob")]
		public string RemovedAuditFormsBlob { get; set; }

		[JsonProperty("RemovedAuditForms", TypeNameHandling = TypeNameHandling.None), Ignore]
		public Dictionary<string, List<string>> RemovedAuditForms { get; set; }

		public AuditFormTemplateSettingsChanges()
		{
			AddedAuditForms = new Dictionary<string, List<string>>();
			RemovedAuditForms = new Dictionary<string, List<string>>();

			SerializationCache.Instance.AddObject(Id, this);
		}

		public AuditFormTemplateSettingsChanges(string idRoot, string id)
		{
			IdRoot = idRoot;
			Id = id;

			AddedAuditForms = new Dictionary<string, List<string>>();
			RemovedAuditForms = new Dictionary<string, List<string>>();

			// Id is assigned above, so the cache entry is keyed by the given id.
			SerializationCache.Instance.AddObject(Id, this);
		}

		public async Task AddAuditFormTemplatesAsync(string auditModuleId, IEnumerable<string> formIds)
		{
			// The target dictionary is passed first and the opposite one second;
			// RemoveAuditFormTemplatesAsync passes the same two in reverse order.
			Tools.UpdateDictionaries(auditModuleId, formIds, AddedAuditForms, RemovedAuditForms);
			await SaveForImport().NoSync();
		}

		public async Task RemoveAuditFormTemplatesAsync(string auditModuleId, IEnumerable<string> formIds)
		{
			// Each call saves at once, so callers such as DeleteFormsAsync need not save the
			// record themselves.
			Tools.UpdateDictionaries(auditModuleId, formIds, RemovedAuditForms, AddedAuditForms);
			await SaveForImport().NoSync();
		}

		public async Task BeforeSaving(ISerializer serializer)
		{
			var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
			// Auto is set here for the blobs, while the JsonProperty attributes use None for the
			// same data.
			customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

			AddedAuditFormsBlob = await serializer.SerializeAsync(AddedAuditForms, customSerializerSettings).NoSync();
			RemovedAuditFormsBlob = await serializer.SerializeAsync(RemovedAuditForms, customSerializerSettings).NoSync();
		}

		public async Task Initialize(ISerializer serializer)
		{
			// Each blob is read on its own, and a null result becomes an empty dictionary, so one
			// missing column does not leave the other dictionary null.
			var addedAuditForms = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(AddedAuditFormsBlob).NoSync();
			AddedAuditForms = addedAuditForms ?? new Dictionary<string, List<string>>();
			var removedAuditForms = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(RemovedAuditFormsBlob).NoSync();
			RemovedAuditForms = removedAuditForms ?? new Dictionary<string, List<string>>();
		}

		public virtual async Task Save()
		{
			// A null, empty or whitespace Id makes the save a no-op, so a record without an
			// identity is never written.
			if (!string.IsNullOrWhiteSpace(Id))
			{
				await GenericSaver.Save(this).NoSync();
			}
		}

		public virtual async Task SaveForImport()
		{
			// The same Id check guards the import path that both change methods use.
			if (!string.IsNullOrWhiteSpace(Id))
			{
				await GenericSaver.SaveForImport(this).NoSync();
			}
		}
	}
}
