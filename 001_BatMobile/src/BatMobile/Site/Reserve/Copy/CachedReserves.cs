using BatMobile.Database;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using MoreLinq;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BatMobile.SDK.Serialization;

namespace BatMobile.Site.Reserve.Copy
{
	/// <summary>
	/// Encapsule la liste des réserves utilisées récemment, pour utilisation ultérieure dans le modèle de vue de la réserve
	/// </summary>
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard), SiteTable]
    public class CachedReserves : ISavable
	{
		/// <summary>
		/// Holds the most recent reserves of one site root, newest first, capped at
		/// _maxReservesCount. They are persisted as one serialized blob column.
		/// </summary>
		public static string Prefix = "CachedReserves";

		/// <summary>
		/// Le nombre maximal de réserves récentes que l'on autorisera.
		/// </summary>
		private static readonly int _maxReservesCount = 10;

		/// <summary>
		/// Les réserves récentes
		/// </summary>
		[Ignore]
		[JsonProperty("Reserves")]
		protected List<ReserveModelBase> _reserves { get; set; }

		/// <summary>
		/// Les réserves récentes
		/// </summary>
		[JsonIgnore]
		public IEnumerable<ReserveModelBase> Reserves
		{
			get { return _reserves; }
		}

		/// <summary>
		/// Item sérialisé / désérialisé pour stocker les réserves.
		/// </summary>
		[JsonIgnore, Column("ReservesBlob")]
		public string ReservesBlob { get; set; }

		/// <summary>
		/// Id de la Racine du chantier pour laquelle les réserves ont été générés 
		/// </summary>
		public string IdRoot { get; set; }

		/// <summary>
		/// L'identifiant de l'objet à sauvegarder. Il s'agit de la clé primaire de la table en base locale
		/// </summary>
		[PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Constructeur
        /// </summary>
        public CachedReserves()
		{
			_reserves = new List<ReserveModelBase>();
			SerializationCache.Instance.AddObject(this.Id, this);
		}

		/// <summary>
		/// Constructeur
		/// </summary>
		public CachedReserves(string idRoot, string id)
		{
			_reserves = new List<ReserveModelBase>();
			IdRoot = idRoot;
			Id = id;
			SerializationCache.Instance.AddObject(this.Id, this);
		}

        /// <summary>
        /// Ajoute une réserve dans la liste des réserves utilisées récemment.
        /// </summary>
        /// <param name="res">La réserve sélectionnée</param>
        public async Task<(ReserveModelBase clone, bool deletion)> AddReserveAsync(ReserveModelBase res)
		{
			// A null reserve leaves the list unchanged and returns (null, false).
			if (res != null)
			{
				var deletion = false;
				// A copy is stored so later edits to the source reserve do not change the cache.
				var clone = await res.CopyAsync();
				// The oldest entry is evicted before inserting. With 10 entries, adding one drops
				// the last, the count stays 10, and deletion is true.
				if (_reserves.Count >= _maxReservesCount)
				{
					_reserves.Remove(_reserves.Last());
					deletion = true;
				}

				// We add the reserve to the stack
				_reserves.Insert(0, clone);
				return (clone, deletion);
			}
			return (null, false);
		}

		/// <summary>
		/// Supprime une réserve des réserves existantes
		/// </summary>
		/// <param name="res">la réserve à supprimer</param>
		public bool RemoveReserve(ReserveModelBase res)
		{
			if (res != null)
			{
				// Pass an instance taken from Reserves or the clone returned by AddReserveAsync,
				// since the stored items are copies.
				return _reserves.Remove(res);
			}
			return false;
		}

		/// <summary>
		/// Supprime toutes les réserves existantes
		/// </summary>
		public void RemoveAllReserves()
		{
			_reserves.Clear();
		}

		#region ISavable Implementation

		/// <summary>
		/// Sérialise l'objet avant la sauvegarde
		/// </summary>
		public async Task BeforeSaving(ISerializer serializer)
		{
			// _reserves is ignored by SQLite, so the blob must be refreshed here or the saved row
			// keeps stale data.
			ReservesBlob = await serializer.SerializeAsync(_reserves).NoSync();
		}

		/// <summary>
		/// Désérialise l'objet après le chargement
		/// </summary>
		public async Task Initialize(ISerializer serializer)
		{
			var reserves = await serializer.DeserializeFromInternalObjectAsync<List<ReserveModelBase>>(ReservesBlob).NoSync();		
			// A missing or empty blob yields an empty list, so Reserves is not null after loading.
			_reserves = reserves ?? new List<ReserveModelBase>();
		}

        /// <summary>
        /// Sauvegarde l'objet Cachedreserve
        /// </summary>
        public virtual async Task Save()
		{
			// A blank Id skips the save without any error.
			if (!string.IsNullOrWhiteSpace(Id))
			{
				await GenericSaver.Save(this).NoSync();
			}
		}

		#endregion

		#region Implementation ISavable - SIP
		public virtual async Task SaveForImport()
		{
			if (!string.IsNullOrWhiteSpace(Id))
			{
				await GenericSaver.SaveForImport(this).NoSync();
			}
		}
        #endregion
    }
}
