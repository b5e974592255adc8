using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.ElementsVisualizer;
using BatMobile.SDK.Serialization;
using BatMobile.Site.CompteRendu.Views.TreeView;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Skeleton.Users
{
	/// <summary>
	/// These settings are used to configure the way the user experience. 
	/// All settings are device local (not syncronized for conflicts or migrated).
	/// Use this class for adding new preference configuration options to the User.
	/// </summary>
	[GlobalDatabaseTable]
	public class UserSettings : ISavable
	{
		/// <summary>
		/// Settings rows live in the global database, keyed per user as
		/// "UserSettings_&lt;userKey&gt;".
		/// </summary>
		public static readonly String UserSettingsPrefix = "UserSettings";

		[PrimaryKey]
		public string Id { get; set; }

		public bool IsTrackingAllowed { get; set; }

		public bool ShouldAskForTrackingConsent { get; set; }

		public VisualizationMode PreferredNavigationMode { get; set; }

		public MinuteTreeVisualizationMode PreferredMinuteVisualizationMode { get; set; }

		public SortMode PreferredSortMode { get; set; }

		public string RNILastVersionShown { get; set; }

		public bool AndroidPhotoIntegrated { get; set; }

		public UserSettings()
		{
		}

		public UserSettings(string userKey)
		{
			// For userKey "bob" the id is "UserSettings_bob".
			Id = GetUserSettingsId(userKey);
		}

		private static UserSettings GetDefaultSettings(string userKey)
		{
			// PreferredMinuteVisualizationMode keeps its enum default since it is not set here.
			return new UserSettings(userKey)
			{
				IsTrackingAllowed = true,
				ShouldAskForTrackingConsent = true,
				PreferredNavigationMode = VisualizationMode.Grid,
				PreferredSortMode = SortMode.Default,
				RNILastVersionShown = string.Empty			};
		}

		private static string GetUserSettingsId(string userKey)
		{
			return $"{UserSettingsPrefix}_{userKey}";
		}

		/// <summary>
		/// Gets the user settings for a given user key.
		/// Initializes values with defaults of none are set.
		/// </summary>
		/// <param name="userKey"></param>
		/// <returns></returns>
		public static async Task<UserSettings> GetCurrentSettingsAsync(string userKey)
		{
			// Read from the global database rather than the per-space one; a missing row yields
			// unsaved defaults.
			return await LazySerialization.GetAsync<UserSettings>(GetUserSettingsId(userKey), GlobalDatabaseManager.Instance).NoSync() ?? GetDefaultSettings(userKey);
		}

		public Task BeforeSaving(ISerializer serializer)
		{
			return Task.FromResult(true);
		}

		public Task Initialize(ISerializer serializer)
		{
			return Task.FromResult(true);
		}

		public virtual async Task SaveForImport()
		{
			// Save and SaveForImport both write to the global database, and Save goes through this
			// virtual method.
			await GenericSaver.SaveForImport(this, GlobalDatabaseManager.Instance).NoSync();
		}

		public async Task Save()
		{
			await SaveForImport().NoSync();
		}
	}
}
