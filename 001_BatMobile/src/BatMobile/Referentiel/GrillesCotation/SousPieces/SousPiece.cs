/*
 * Groups the control points of a sub-piece with a name and a weighting that defaults to 1. Points
 * live in a protected list serialized under "PointsControle" and exposed read-only as a sequence.
 * The add, remove and lookup methods keep ids filled and insert positions in range.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;

namespace BatMobile.Referentiel.GrillesCotation.SousPieces
{
	[System.Serializable]
	public class SousPiece : IPonderable
	{
		#region Constructor/Property(ies) etc

		protected static readonly int DefaultPonderation = 1;

		public string Id { get; set; }
		public string Nom { get; set; }

		public double Ponderation { get; set; }

		[JsonProperty("PointsControle")]
		protected List<PointControle> _pointsControle;

		[JsonIgnore]
		public IEnumerable<PointControle> PointsControle
		{
			get
			{
				return _pointsControle;
			}
		}

		public SousPiece()
		{
			Nom = string.Empty;
			Ponderation = DefaultPonderation;
			_pointsControle = new List<PointControle>();
		}

		public SousPiece(string id)
		{
			Id = id;
			Nom = string.Empty;
			Ponderation = DefaultPonderation;
			_pointsControle = new List<PointControle>();
		}

		/// <summary>
		/// Deep-copies the points through the PointControle copy constructor. Id is not copied and
		/// stays null, so AddSousPiece on a Piece gives it a fresh id.
		/// </summary>
		public SousPiece(SousPiece sousPiece)
		{
			Nom = sousPiece.Nom;
			Ponderation = sousPiece.Ponderation;

			List<PointControle> pointsControle =
				sousPiece._pointsControle.Select(pointControle => new PointControle(pointControle)).ToList();
			_pointsControle = new List<PointControle>(pointsControle);
		}

		#endregion Constructor/Property(ies) etc

		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			Nom = Nom ?? string.Empty;
			_pointsControle = _pointsControle ?? new List<PointControle>();
		}

		#region Class(es)

		public PointControle AddPointControle()
		{
			var toReturn = new PointControle(IdFactory.CreateId(typeof(PointControle)));
			AddPointControle(toReturn, _pointsControle.Count);
			return toReturn;
		}

		public void AddPointControle(PointControle pointControle, int index = 0)
		{
			if (string.IsNullOrEmpty(pointControle.Id))
			{
				pointControle.Id = IdFactory.CreateId(typeof(PointControle));
			}

			// Clamps the index, e.g. index 5 with 2 points inserts at position 2; a point without
			// an id first gets one from IdFactory.
			_pointsControle.Insert(System.Math.Min(index, _pointsControle.Count), pointControle);
		}

		public bool RemovePointControle(PointControle pointControle)
		{
			return _pointsControle.Remove(pointControle);
		}

		public void AddPointsControle(IEnumerable<PointControle> pointsControle)
		{
			foreach (PointControle item in pointsControle)
			{
				// Default index 0 puts each item at the front, so the added points end up in
				// reverse order.
				AddPointControle(item);
			}
		}

		public void RemoveAllPointsControle()
		{
			// Removes from a copy of the list, since changing the list during enumeration would
			// throw.
			foreach (PointControle item in _pointsControle.ToList())
			{
				RemovePointControle(item);
			}
		}

		public PointControle GetPointControle(string pointControleId)
		{
			return PointsControle.FirstOrDefault(pointControle => string.Equals(pointControle.Id, pointControleId));
		}
		#endregion Class(es)
	}
}
