using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// The multi-level assignations of a site: the task and company pairs of each user, and for each
	/// pair the pairs it may hand a reserve on to. Stored under Prefix + site id.
	/// </summary>
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[SiteTable]
	public class AdvancedAssignations : DocumentBase
	{
		public static readonly string Prefix = "AdvancedAssignations_";

		[JsonProperty("IdRoot")]
		[Column("IdRoot")]
		public string IdRoot { get; set; }

		[JsonIgnore, Column(nameof(UsersAssignationsBlob))]
		public string UsersAssignationsBlob { get; set; }

		[JsonIgnore, Column(nameof(EntreprisesAssignationsBlob))]
		public string EntreprisesAssignationsBlob { get; set; }

		/// <summary>
		/// User key to the pairs the user is assigned to.
		/// </summary>
		[JsonProperty("UsersAssignations")]
		[Ignore]
		public Dictionary<string, List<TacheEntreprise>> UsersAssignations { get; set; } = new Dictionary<string, List<TacheEntreprise>>();

		/// <summary>
		/// A pair to the pairs it may reassign to.
		/// </summary>
		[JsonProperty("EntreprisesAssignations")]
		[Ignore]
		public Dictionary<TacheEntreprise, List<TacheEntreprise>> EntreprisesAssignations { get; set; } = new Dictionary<TacheEntreprise, List<TacheEntreprise>>();

		public AdvancedAssignations() { }

		public AdvancedAssignations(string idRoot, string id) : base(id)
		{
			IdRoot = idRoot;
		}

		public override async Task BeforeSaving(ISerializer serializer)
		{
			await base.BeforeSaving(serializer);
			UsersAssignationsBlob = await serializer.SerializeAsync(UsersAssignations);
			EntreprisesAssignationsBlob = await serializer.SerializeAsync(EntreprisesAssignations);
		}

		public override async Task Initialize(ISerializer serializer)
		{
			await base.Initialize(serializer);
			UsersAssignations = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<TacheEntreprise>>>(UsersAssignationsBlob) ?? new Dictionary<string, List<TacheEntreprise>>();
			EntreprisesAssignations = await serializer.DeserializeFromInternalObjectAsync<Dictionary<TacheEntreprise, List<TacheEntreprise>>>(EntreprisesAssignationsBlob) ?? new Dictionary<TacheEntreprise, List<TacheEntreprise>>();
		}

		/// <summary>
		/// A user with no pair on the site is not assigned (and so supervises it).
		/// </summary>
		public bool IsUserAssigned(string userKey) => GetUserTachesEntreprises(userKey).Any();

		public IEnumerable<TacheEntreprise> GetUserTachesEntreprises(string userKey)
		{
			return userKey != null && UsersAssignations.TryGetValue(userKey, out var pairs) ? pairs : Enumerable.Empty<TacheEntreprise>();
		}

		/// <summary>
		/// The pairs that the given pairs may reassign to, without duplicates.
		/// </summary>
		public IEnumerable<TacheEntreprise> GetAssignations(IEnumerable<TacheEntreprise> tachesEntreprises)
		{
			return tachesEntreprises.Where(EntreprisesAssignations.ContainsKey).SelectMany(t => EntreprisesAssignations[t]).Distinct().ToList();
		}

		public IEnumerable<TacheEntreprise> GetUserAssignations(string userKey) => GetAssignations(GetUserTachesEntreprises(userKey));

		/// <summary>
		/// The pairs that handed the reserve down to its pair, nearest first, up to (not including)
		/// an issuer pair: each approves in turn before the issuer.
		/// </summary>
		public IEnumerable<TacheEntreprise> GetApprovers(TacheEntreprise reserveTacheEntreprise, IEnumerable<TacheEntreprise> issuerAssignations)
		{
			var approvers = new List<TacheEntreprise>();
			var current = reserveTacheEntreprise;
			while (true)
			{
				var parent = EntreprisesAssignations.FirstOrDefault(p => p.Value.Contains(current)).Key;
				if (parent == null || issuerAssignations.Contains(parent) || parent.Equals(reserveTacheEntreprise) || approvers.Contains(parent))
					return approvers;
				approvers.Add(parent);
				current = parent;
			}
		}

		public override string GetSerialTypeName() => "AdvancedAssignations";
	}
}
