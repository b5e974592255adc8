/*
 * Keeps, for each audit module id, the list of form template ids selected for a site. Every
 * addition or removal is also passed to a changes record that AuditAccessor returns for IdRoot.
 * UpdateFormsAsync is the public entry point: it compares the stored list with a new selection,
 * removes what is no longer selected, then adds what is new. The dictionary is stored as a JSON
 * string column, written by BeforeSaving and read back by Initialize.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Model;
using BatMobile.Utils;
using System.Runtime.Serialization;
using System.Linq;
using System.Collections.ObjectModel;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class AuditFormTemplateSettings : DocumentBase
	{
		public static readonly string Prefix = "AuditFormTemplateSettings";

		public string IdRoot { get; set; }

		[JsonIgnore, Column("AuditFormsBlob")]
		public string AuditFormsBlob { get; set; }

		[JsonProperty("AuditForms", TypeNameHandling = TypeNameHandling.None), Ignore]
		protected Dictionary<string, List<string>> AuditForms { get; set; }

		[JsonIgnore, Ignore]
		public ReadOnlyDictionary<string, List<string>> AuditFormTemplates => new ReadOnlyDictionary<string, List<string>>(AuditForms);


		public AuditFormTemplateSettings()
		{
		}

		public AuditFormTemplateSettings(string idRoot, string id) : base(id)
		{
			IdRoot = idRoot;

			AuditForms = new Dictionary<string, List<string>>();
		}

		[OnDeserialized]
		void OnDeserialized(StreamingContext c)
		{
			// When the JSON has no AuditForms entry, the property would stay null and every
			// ContainsKey call below would throw, so it becomes an empty dictionary.
			AuditForms = AuditForms ?? new Dictionary<string, List<string>>();
		}

		async Task AddFormsAsync(string auditModuleId, IEnumerable<string> formsToAdd)
		{
			// The indexer throws if the key is missing, so this relies on UpdateFormsAsync having
			// created the list first.
			AuditForms[auditModuleId].AddRange(formsToAdd);
			var settingsChanges = await AuditAccessor.GetAuditSiteCompositionChangesAsync(IdRoot);
			await settingsChanges.AddAuditFormTemplatesAsync(auditModuleId, formsToAdd);
		}

		async Task DeleteFormsAsync(string auditModuleId, IEnumerable<string> formsToRemove)
		{
			if (AuditForms.ContainsKey(auditModuleId))
			{
				// Only ids that are actually stored are removed and reported, and Intersect drops
				// duplicates from the request.
				var toRemove = formsToRemove.Intersect(AuditForms[auditModuleId]).ToList();

				foreach (var form in toRemove)
				{
					AuditForms[auditModuleId].Remove(form);
				}

				var settingsChanges = await AuditAccessor.GetAuditSiteCompositionChangesAsync(IdRoot);
				await settingsChanges.RemoveAuditFormTemplatesAsync(auditModuleId, toRemove);
			}
		}

		public async Task UpdateFormsAsync(string auditModuleId, IEnumerable<string> selectedForms)
		{
			// A list is created only when there is something to add, so an empty selection for an
			// unknown module changes nothing.
			if (!AuditForms.ContainsKey(auditModuleId) && selectedForms.Any())
			{
				AuditForms[auditModuleId] = new List<string>();
			}

			if (!AuditForms.ContainsKey(auditModuleId))
			{
				return;
			}

			// With stored [a, b] and selection [b, c], the intersection is [b], so [a] is deleted
			// and then [c] is added; b is left alone.
			var intersectionForms = AuditForms[auditModuleId].Intersect(selectedForms).ToList();
			// The excluded list is copied with ToList because DeleteFormsAsync modifies the stored
			// list it was taken from.
			await DeleteFormsAsync(auditModuleId, AuditForms[auditModuleId].Except(intersectionForms).ToList()).NoSync();
			await AddFormsAsync(auditModuleId, selectedForms.Except(intersectionForms).ToList()).NoSync();
		}

		public override async Task BeforeSaving(ISerializer serializer)
		{
			await base.BeforeSaving(serializer);

			var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
			customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

			AuditFormsBlob = await serializer.SerializeAsync(AuditForms, customSerializerSettings).NoSync();
		}

		public override async Task Initialize(ISerializer serializer)
		{
			await base.Initialize(serializer);

			// A null result is replaced by an empty dictionary so the later lookups never see
			// null.
			var auditForms = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(AuditFormsBlob).NoSync();
			AuditForms = auditForms ?? new Dictionary<string, List<string>>();
		}

		public override string GetWebServiceRelativeURI() => string.Empty;
	}
}
