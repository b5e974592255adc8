/*
 * Defines a grid piece that stores its sub-pieces in two ways: as the JSON "SousPieces" array and,
 * for SQLite, as the serialized SousPiecesBlob column. BeforeSaving fills the blob from the
 * in-memory list and Initialize rebuilds the list from the blob, so edits persist only once
 * BeforeSaving has run. Add, remove and lookup methods act on that list and hand point searches to
 * each SousPiece. PieceViewModel wraps a Piece for display.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.Referentiel.GrillesCotation.SousPieces;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Referentiel.GrillesCotation.Pieces
{
	[ReferentielTable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[System.Serializable]
	public class Piece : DocumentBase
	{
		#region Constructor/Property(ies) etc

		protected static readonly int DefaultPonderation = 1;
		protected static readonly int DefaultDefaultNumber = 1;

		[Column("IdRoot")]
		[JsonProperty("IdRoot")]
		public string IdRoot { get; set; }

		public string Nom { get; set; }
		public double Ponderation { get; set; }
		public int DefaultNumber { get; set; }

		[JsonIgnore]
		[Column("SousPiecesBlob")]
		public string SousPiecesBlob { get; set; }

		[Ignore]
		[JsonProperty("SousPieces")]
		protected List<SousPiece> _sousPieces { get; set; }

		[Ignore]
		[JsonIgnore]
		public List<SousPiece> SousPieces
		{
			get { return _sousPieces; }
		}

		/// <summary>
		/// Builds a new flattened list on each read, so adding to or removing from it does not
		/// change any sub-piece.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public List<PointControle> PointsControle
		{
			get
			{
				List<PointControle> listPointsControle = new List<PointControle>();

				foreach (SousPiece sousPiece in SousPieces)
				{
					foreach (PointControle pointsControle in sousPiece.PointsControle)
					{
						listPointsControle.Add(pointsControle);
					}
				}
				return listPointsControle;
			}
		}

		/// <summary>
		/// _sousPieces stays unset here; OnDeserialized or Initialize supplies an empty list when
		/// nothing was loaded.
		/// </summary>
		public Piece()
		{
			Nom = string.Empty;
			Ponderation = DefaultPonderation;
			DefaultNumber = DefaultDefaultNumber;
		}

		public Piece(string idRoot, string id) : base(id)
		{
			IdRoot = idRoot;
			Nom = string.Empty;
			Ponderation = DefaultPonderation;
			DefaultNumber = DefaultDefaultNumber;
			_sousPieces = new List<SousPiece>();
		}

		#endregion Constructor/Property(ies) etc

		#region Class(es)

		public SousPiece AddSousPiece()
		{
			var toReturn = new SousPiece(IdFactory.CreateId(typeof(SousPiece)));
			// Passing Count appends the new sub-piece at the end.
			AddSousPiece(toReturn, SousPieces.Count);
			return toReturn;
		}

		public void AddSousPiece(SousPiece sousPiece, int index = 0)
		{
			// A sub-piece without an id gets a fresh one from IdFactory before insertion.
			if (string.IsNullOrEmpty(sousPiece.Id))
			{
				sousPiece.Id = IdFactory.CreateId(typeof(SousPiece));
			}

			// The index is clamped to the end: index 10 with 3 sub-pieces inserts at position 3.
			SousPieces.Insert(System.Math.Min(index, SousPieces.Count), sousPiece);
		}

		public bool RemoveSousPiece(SousPiece sousPiece)
		{
			return SousPieces.Remove(sousPiece);
		}

		public void AddSousPieces(IEnumerable<SousPiece> sousPieces)
		{
			// Each item uses the default index 0, so items land at the front in reverse order:
			// adding A then B gives B, A ahead of the existing ones.
			foreach (SousPiece item in sousPieces)
			{
				AddSousPiece(item);
			}
		}

		public void RemoveAllSousPieces()
		{
			// Iterates over a copy because removing from the live list while enumerating it would
			// throw.
			foreach (SousPiece item in SousPieces.ToList())
			{
				RemoveSousPiece(item);
			}
		}

		public SousPiece GetSousPiece(string sousPieceId)
		{
			return SousPieces.FirstOrDefault(sousPiece => sousPiece.Id == sousPieceId);
		}

		public PointControle GetPointControle(string pointControleId)
		{
			foreach (SousPiece sousPiece in SousPieces)
			{
				PointControle res = sousPiece.GetPointControle(pointControleId);
				if (res != null)
				{
					return res;
				}
			}
			return null;
		}

		public SousPiece GetSousPieceFromPointControle(string pointControleId)
		{
			foreach (SousPiece sousPiece in SousPieces)
			{
				foreach (PointControle pointControle in sousPiece.PointsControle)
				{
					if (string.Equals(pointControleId, pointControle.Id))
					{
						return sousPiece;
					}
				}
			}

			return null;
		}

		#endregion Class(es)

		#region DocumentBase

		public override async Task BeforeSaving(ISerializer serializer)
		{
			await base.BeforeSaving(serializer);
			// Base work runs first, then the current list is written to the blob column the
			// database stores.
			SousPiecesBlob = await serializer.SerializeAsync(_sousPieces);
		}

		public override async Task Initialize(ISerializer serializer)
		{
			await base.Initialize(serializer);

			Nom = Nom ?? string.Empty;

			// A null result falls back to an empty list so later code can enumerate SousPieces.
			List<SousPiece> sousPieces = await serializer.DeserializeFromInternalObjectAsync<List<SousPiece>>(SousPiecesBlob);
			_sousPieces = sousPieces ?? new List<SousPiece>();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			Nom = Nom ?? string.Empty;
			_sousPieces = _sousPieces ?? new List<SousPiece>();
		}

		#endregion DocumentBase
	}

	public class PieceViewModel : ObservableObject
	{
		public Piece Piece { get; protected set; }

		public string Id => Piece.Id;

		public string Title => Piece.Nom;

		public string Description => string.Empty;

		#region Constructeur

		public PieceViewModel(Piece model)
		{
			Piece = model;
		}

		#endregion Constructeur
	}
}
