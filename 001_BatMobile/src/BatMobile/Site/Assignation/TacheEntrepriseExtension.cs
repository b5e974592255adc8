using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Models;

namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// Extension qui encapsule la logique de lazy loading de ITacheChantier à partir d'une TacheEntreprise.
	/// </summary>
	public static class TacheEntrepriseExtension
	{
		/// <summary>
		/// Obtient la ITacheChantier associée à la TacheEntreprise.
		/// </summary>
		/// <returns>La ITacheChantier associée.</returns>
		/// <param name="tache">TacheEntreprise dont l'association sera retrouvée.</param>
		public static async Task<ITacheChantier> GetTacheAsync (this TacheEntreprise tache)
		{
			return await GetTacheAsync (tache.IdTache);
		}

		public static async Task<ITacheChantier> GetTacheAsync (this string tacheId)
		{
			// Ids starting with the work package type name resolve to a work package; every other
			// id is resolved as a role.
			if (tacheId.StartsWith (LotChantierModel.SerialTypeName)) {
				var lot = await LazySerialization.GetAsync<LotChantierModel> (tacheId, null);
				return lot;
			}

			var role = await LazySerialization.GetAsync<RoleChantierModel> (tacheId, null);
			return role;
		}
	}
}
