/*
 * Keeps one settings record under a fixed key; reading falls back to unsaved defaults when nothing
 * is stored, and saving goes through the shared save helpers.
 */
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Skeleton.Users
{
	[DatabaseTable(DatabaseTableType.Standard)]
	public class UserSpaceSettings : ISavable
	{
		public static readonly string UserSpaceSettingsId = "UserSpaceSettings";

		[PrimaryKey]
		public string Id
		{
			get { return UserSpaceSettingsId; }
			// The setter discards whatever is assigned, so every instance, loaded or new, keeps
			// the same primary key and maps to a single row.
			set { }
		}

		public bool ShowMessageForLicencesAdministrationForNonMigratedOrganization { get; set; }

		public bool AreThumbnailsDeactivated { get; set; }

		private static UserSpaceSettings GetDefaultSettings()
		{
			return new UserSpaceSettings
			{
				ShowMessageForLicencesAdministrationForNonMigratedOrganization = true,
				AreThumbnailsDeactivated = false
			};
		}

		/// <summary>
		/// Gets the user space settings.
		/// Initializes values with defaults of none are set.
		/// </summary>
		/// <returns></returns>
		public static async Task<UserSpaceSettings> GetCurrentSettingsAsync()
		{
			// A null manager is passed here. The defaults are returned but not written until Save
			// or SaveForImport is called.
			return await LazySerialization.GetAsync<UserSpaceSettings>(UserSpaceSettingsId, null).NoSync()  ?? GetDefaultSettings();
		}

		/// <summary>
		/// These settings have no fields needing serialization, so both hooks complete immediately.
		/// </summary>
		public Task BeforeSaving(ISerializer serializer)
		{
			return Task.FromResult(true);
		}

		public Task Initialize(ISerializer serializer)
		{
			return Task.FromResult(true);
		}

		public Task Save()
		{
			return this.SaveAsync();
		}


		public Task SaveForImport()
		{
			return this.SaveForImportAsync();
		}
	}
}
