/*
 * Describes an audit record stored as a site table and serialized to JSON. It is tied to a root
 * object and an audit module, and holds optional start and end dates and a closed flag. Column and
 * JSON names match the property names.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using SQLite;
using System;
using Newtonsoft.Json;

namespace BatMobile.Site.Audit
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[SiteTable]
	public class Audit : DocumentBase
	{
		#region Properties

		[JsonProperty("IdRoot")]
		[Column("IdRoot")]
		public string IdRoot { get; set; }

		[JsonProperty("AuditModuleId")]
		[Column("AuditModuleId")]
		public string AuditModuleId { get; set; }

		[JsonProperty("StartDate")]
		[Column("StartDate")]
		public DateTime? StartDate { get; set; }

		[JsonProperty("EndDate")]
		[Column("EndDate")]
		public DateTime? EndDate { get; set; }

		[JsonProperty("IsClosed")]
		[Column("IsClosed")]
		public bool IsClosed { get; set; }

		#endregion

		#region Fields

		/// <summary>
		/// Evaluates to "Audit". GetDefaultAuditId uses it as the id prefix.
		/// </summary>
		public static readonly string Prefix = nameof(Site.Audit.Audit);

		#endregion

		#region Constructors

		/// <summary>
		/// SQLite needs a parameterless constructor to build rows before it fills the properties.
		/// </summary>
		public Audit()
		{
		}

		/// <summary>
		/// The id goes to DocumentBase. The dates stay null and IsClosed stays false.
		/// </summary>
		public Audit(string idRoot, string auditModuleId, string id) : base(id)
		{
			IdRoot = idRoot;
			AuditModuleId = auditModuleId;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds an id from Prefix and the GUID that IdFactory extracts from the module id.
		/// </summary>
		public static string GetDefaultAuditId(string moduleId) 
			=> IdFactory.CreateId(Prefix, IdFactory.GetGuidFromId(moduleId));

		#endregion
	}
}
