/*
 * Keeps a chantier's affectations as two string-to-string maps, one keyed by user and one by
 * group. Json.NET reads and writes the maps directly, while SQLite stores only the two blob
 * columns. BeforeSaving must therefore run before a row is written, and Initialize after one is
 * read. Both load paths turn a missing map into an empty one and pass user keys through
 * ToUserKeyFriendly.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;

namespace BatMobile.Site.Affectations
{
	public abstract class AffectationBase : ISavable
	{
		#region Statics

		/// <summary>
		/// Leading part of every document id; AffectationModel appends the chantier id to it.
		/// </summary>
		public static readonly string Prefix = "Affectations";

		#endregion

		#region Properties

		#region ISavable

		[JsonProperty("_id")]
		[PrimaryKey]
		public string Id { get; set; }

		#endregion

		/// <summary>
		/// Serialized copy of the user map that SQLite stores in place of the dictionary; it stays
		/// stale until BeforeSaving refreshes it.
		/// </summary>
		[JsonIgnore]
		[Column("AffectationsBlob")]
		public string AffectationsBlob { get; set; }

		[JsonProperty("Affectations")]
		[Ignore]
		protected Dictionary<string, string> _affectationsList { get; set; }

		[JsonIgnore]
		[Column("GroupAffectationsBlob")]
		public string GroupAffectationsBlob { get; set; }

		[JsonProperty("GroupAffectations")]
		[Ignore]
		protected Dictionary<string, string> _groupAffectationsList { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Leaves both maps null until OnDeserialized or Initialize fills them.
		/// </summary>
		public AffectationBase()
		{ }

		public AffectationBase(string id)
		{
			_groupAffectationsList = new Dictionary<string, string>();
			_affectationsList = new Dictionary<string, string>();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			// Only user keys are normalized; group keys are kept as stored.
			_affectationsList = _affectationsList?.ToUserKeyFriendly() ?? new Dictionary<string, string>();
			_groupAffectationsList = _groupAffectationsList ?? new Dictionary<string, string>();
		}

		#endregion

		#region Methods

		#region ISavable

		public async Task BeforeSaving(ISerializer serializer)
		{
			await Task.Run(() =>
					{
						GroupAffectationsBlob = JsonConvert.SerializeObject(_groupAffectationsList);
						AffectationsBlob = JsonConvert.SerializeObject(_affectationsList);
					})
					.NoSync();
		}

		public async Task Initialize(ISerializer serializer)
		{
			_affectationsList = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(AffectationsBlob).NoSync();
			_affectationsList = _affectationsList?.ToUserKeyFriendly() ?? new Dictionary<string, string>();
			_groupAffectationsList = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(GroupAffectationsBlob).NoSync();
			_groupAffectationsList = _groupAffectationsList ?? new Dictionary<string, string>();
		}

		#endregion

		/// <summary>
		/// Wraps the live map without copying it, so later changes show through; ReadOnlyDictionary
		/// throws if the map is still null.
		/// </summary>
		public ReadOnlyDictionary<string, string> GetAffectationsDictionnary() => new ReadOnlyDictionary<string, string>(_affectationsList);

		public ReadOnlyDictionary<string, string> GetGroupAffectationsDictionnary() => new ReadOnlyDictionary<string, string>(_groupAffectationsList);

		public virtual async Task Save()
		{
			//Save if the chantier is not virtual
			if (!string.IsNullOrWhiteSpace(Id))
				await GenericSaver.Save(this).NoSync();
		}

		public virtual async Task SaveForImport()
		{
			//Save if the chantier is not virtual
			if (!string.IsNullOrWhiteSpace(Id))
				await GenericSaver.SaveForImport(this).NoSync();
		}

		#endregion
	}
}
