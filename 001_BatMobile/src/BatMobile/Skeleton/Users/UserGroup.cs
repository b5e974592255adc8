using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Skeleton.Users
{
	/// <summary>
	/// Group document whose member ids travel as a JSON list remotely and as a serialized blob
	/// column in SQLite; both paths strip the obsolete user key prefix on load.
	/// </summary>
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class UserGroup : DocumentBase
	{
		/// <summary>
		/// The group name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// If it is the default user group. (Not editable by other users)
		/// </summary>
		public bool IsDefault { get; set; }

		/// <summary>
		/// The user ids.
		/// </summary>
		[JsonProperty("UserIds")]
		[Ignore]
		private List<string> UserIds { get; set; }

		/// <summary>
		/// Local storage form of UserIds, refreshed in BeforeSaving and read back in Initialize;
		/// the list itself is not a column.
		/// </summary>
		[JsonIgnore]
		[Column("UserIdsBlob")]
		public string UserIdsBlob { get; set; }

		/// <summary>
		/// The application profil id.
		/// </summary>
		public string ApplicationProfilId { get; set; }

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="UserGroup"/>
		/// class.
		/// </summary>
		public UserGroup()
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="UserGroup"/>
		/// class.
		/// </summary>
		/// <param name="id">The id of the group</param>
		public UserGroup(string id)
			: base(id)
		{
			// Only this constructor creates the list; the parameterless one leaves it null until
			// deserialization or Initialize runs.
			UserIds = new List<string>();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			// JSON may omit the list, so null becomes an empty list, keeping HasUser from
			// throwing.
			UserIds = UserIds?.ToUserKeyFriendly() ?? new List<string>();
		}

		/// <summary>
		/// Informs whether or not the <see cref="UserGroup"/> contains the user.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns>
		/// <value>true</value>
		/// if this instance contains the user; otherwise,
		/// <value>false</value>
		/// .
		/// </returns>
		public bool HasUser(string userId)
		{
			// Exact, case-sensitive match against keys already stripped of the obsolete prefix.
			return UserIds.Contains(userId);
		}

		public override async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
		{
			await base.BeforeSaving(serializer);
			// The blob must be rewritten before every save, or list changes made since loading are
			// not stored.
			UserIdsBlob = await serializer.SerializeAsync(UserIds).NoSync();
		}

		public override async Task Initialize(SDK.Serialization.ISerializer serializer)
		{
			await base.Initialize(serializer);
			var uids = await serializer.DeserializeFromInternalObjectAsync<List<string>>(UserIdsBlob).NoSync();
			// If the blob yields null, ToUserKeyFriendly returns null and the list falls back to
			// empty.
			UserIds = uids.ToUserKeyFriendly() ?? new List<string>();
		}
	}

	public static class UserKeyMigrationHelper
	{
		/// <summary>
		/// Keys written with this prefix are read back without it, so old and new keys compare
		/// equal.
		/// </summary>
		private static readonly string ObsoleteUserPrefix = "org.couchdb.user:";

		private static string GetUserKeyIgnoringPrefixIfNecessary(this string userKey)
		{
			// Strips only a leading occurrence: "org.couchdb.user:bob" gives "bob", "x
			// org.couchdb.user:bob" stays unchanged.
			return userKey?.IndexOf(ObsoleteUserPrefix) == 0
				? userKey.Remove(0, ObsoleteUserPrefix.Length)
				: userKey;
		}

		/// <summary>
		/// Two keys that collapse to the same stripped key keep only the first pair in enumeration
		/// order.
		/// </summary>
		public static Dictionary<string, T> ToUserKeyFriendly<T>(this Dictionary<string, T> values)
		{
			return values is null
				? null
				: values
				.Select(kvp =>
				{
					var key = kvp.Key?.GetUserKeyIgnoringPrefixIfNecessary();
                    var value = kvp.Value;
					return new KeyValuePair<string, T>(key, value);
				})
				.DistinctBy(kvp => kvp.Key)
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
		}

		/// <summary>
		/// Keeps order, null entries and duplicates; null input gives null.
		/// </summary>
		public static List<string> ToUserKeyFriendly(this List<string> values)
		{
			return values is null
				? null
				: values
				.Select(value => value?.GetUserKeyIgnoringPrefixIfNecessary())
				.ToList();
		}

		/// <summary>
		/// Only the list values are stripped; the keys are kept as given.
		/// </summary>
		public static Dictionary<T, List<string>> ToUserKeyFriendly<T>(this Dictionary<T, List<string>> values)
		{
			return values is null
				? null
				: values.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(uk => uk?.GetUserKeyIgnoringPrefixIfNecessary()).ToList());
		}
	}
}
