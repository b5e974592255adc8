/*
 * Stored site submodule that groups audits and can name itself and create its default audit.
 */
using BatMobile.Database;
using BatMobile.Modules;
using BatMobile.Site.Infos;
using BatMobile.Utils;
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.Audit
{
	[Serializable]
	[SiteTable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class AuditModule : SiteSubmoduleBase
	{
		public static readonly string Prefix = "AuditModule";

		public bool IsDefault { get; set; } = false;

		public AuditModule()
		{
			// Required for deserialization
		}

		public AuditModule(string idRoot, string id) : base(idRoot, id)
		{
		}

		/// <summary>
		/// Built from the prefix and the guid part of the root id, so each root gets one
		/// predictable default module id.
		/// </summary>
		public static string GetDefaultAuditModuleId(string idRoot) => IdFactory.CreateId(Prefix, IdFactory.GetGuidFromId(idRoot));

		/// <summary>
		/// The default module takes its display name from the application's audit settings; any
		/// other module uses its own Name.
		/// </summary>
		public override string GetName() => IsDefault ? ApplicationModules.Instance.GetSettings(ApplicationModule.Audit).GetName() : Name;

		public override ApplicationModule GetModule() => ApplicationModule.Audit;

		/// <summary>
		/// The default audit's id is derived from this module's id. When changeSyncFlag is true it
		/// is saved normally; otherwise SaveForImport is used.
		/// </summary>
		public async Task InitializeDefaultAuditAsync(bool changeSyncFlag)
		{
			var defaultAudit = new Audit(IdRoot, Id, Audit.GetDefaultAuditId(Id));
			if (changeSyncFlag)
			{
				await defaultAudit.Save().NoSync();
			}
			else
			{
				await defaultAudit.SaveForImport().NoSync();
			}
		}
	}
}
