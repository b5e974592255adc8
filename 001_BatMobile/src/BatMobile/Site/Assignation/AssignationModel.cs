using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// A company, and possibly one of its contacts, assigned to a task of a site. The task is a lot
	/// (PrestataireModel) or a role (IntervenantModel).
	/// </summary>
	[Serializable]
	public abstract class AssignationModel : DocumentBase, IAssignation
	{
		[JsonProperty("IdRoot")]
		[Column("IdRoot")]
		public string IdRoot { get; set; }

		public string EntrepriseId { get; set; }
		public string ContactId { get; set; }

		[JsonIgnore]
		[Ignore]
		public abstract string TacheId { get; }

		/// <summary>
		/// Loaded on each read; null when the task is not found.
		/// </summary>
		[JsonIgnore]
		[Ignore]
		public ITacheChantier Tache => Task.Run(GetTacheAsync).Result;

		[JsonIgnore]
		[Ignore]
		public EntrepriseModel Entreprise => EntrepriseId == null ? null : LazySerialization.Get<EntrepriseModel>(EntrepriseId);

		protected AssignationModel() { }

		protected AssignationModel(string idRoot, string id) : base(id)
		{
			IdRoot = idRoot;
		}

		public async Task<ITacheChantier> GetTacheAsync() => TacheId == null ? null : await TacheEntrepriseExtension.GetTacheAsync(TacheId);

		public async Task<EntrepriseModel> GetEntrepriseAsync() => EntrepriseId == null ? null : await LazySerialization.GetAsync<EntrepriseModel>(EntrepriseId);

		/// <summary>
		/// The pair of the loaded task and company; an id that resolves to nothing gives null on its side.
		/// </summary>
		public async Task<TacheEntreprise> GetAssociatedTacheEntrepriseAsync() => new TacheEntreprise((await GetTacheAsync())?.Id, (await GetEntrepriseAsync())?.Id);

		/// <summary>
		/// An assignation names both a task and a company.
		/// </summary>
		public bool IsValid() => !string.IsNullOrEmpty(TacheId) && !string.IsNullOrEmpty(EntrepriseId);
	}

	/// <summary>
	/// A company assigned to a lot of the site.
	/// </summary>
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[SiteTable]
	public class PrestataireModel : AssignationModel
	{
		public string LotId { get; set; }

		public override string TacheId => LotId;

		[JsonIgnore]
		[Ignore]
		public LotChantierModel Lot => LotId == null ? null : LazySerialization.Get<LotChantierModel>(LotId);

		public PrestataireModel() { }

		public PrestataireModel(string idRoot, string id) : base(idRoot, id) { }

		public async Task<LotChantierModel> GetLotAsync() => LotId == null ? null : await LazySerialization.GetAsync<LotChantierModel>(LotId);

		public override string GetSerialTypeName() => "Prestataire";
	}

	/// <summary>
	/// A company assigned to a role of the site.
	/// </summary>
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[SiteTable]
	public class IntervenantModel : AssignationModel
	{
		public string RoleId { get; set; }

		public override string TacheId => RoleId;

		public IntervenantModel() { }

		public IntervenantModel(string idRoot, string id) : base(idRoot, id) { }

		public async Task<RoleChantierModel> GetRoleAsync() => RoleId == null ? null : await LazySerialization.GetAsync<RoleChantierModel>(RoleId);

		public override string GetSerialTypeName() => "Intervenant";
	}
}
