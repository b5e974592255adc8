/*
 * Models a rating grid as a collection of Piece documents, each holding SousPiece groups that in
 * turn hold PointControle items. The pieces are not kept in the object: GetItemsAsync loads them
 * from GrillesAccessor by this grid's Id. Every lookup below calls it again, so each call reflects
 * what is stored at that moment. The lookups walk the three levels in order and stop at the first
 * matching point id. Nom, PieceName and ElementName default to an empty name and two wording
 * labels, and are restored to these defaults after deserialization when null.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.Referentiel.GrillesCotation.SousPieces;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Referentiel.GrillesCotation
{
    [ReferentielTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class GrilleCotation : DocumentCollectionBase<Piece>
    {
        #region Constructor/Property(ies) etc

        /// <summary>
        /// These defaults are read once from the Business wording resources when the class is first
        /// used.
        /// </summary>
        protected static readonly string DefaultPieceName = Business.group;
        protected static readonly string DefaultElementName = Business.element;

        public string Nom { get; set; }
        public string PieceName { get; set; }
        public string ElementName { get; set; }

        public GrilleCotation()
        {
            Nom = string.Empty;
            PieceName = DefaultPieceName;
            ElementName = DefaultElementName;
        }

        public GrilleCotation(string id) : base(id)
        {
            Nom = string.Empty;
            PieceName = DefaultPieceName;
            ElementName = DefaultElementName;
        }

        #endregion Constructor/Property(ies) etc

        #region GrilleCotation concretising DocumentCollectionBase

        /// <summary>
        /// Each new Piece is rooted at this grid's Id and gets a fresh id from IdFactory.
        /// </summary>
        protected override Piece CreateItem(string id)
        {
            return new Piece(Id, IdFactory.CreateId(typeof(Piece)));
        }

        #endregion GrilleCotation concretising DocumentCollectionBase

        /// <summary>
        /// Walks pieces, then their sub-pieces, then their points, and returns the first owning
        /// pair. When no point has the id, the tuple still exists but both of its items are null.
        /// </summary>
        protected async Task<System.Tuple<Piece, SousPiece>> GetPieceSousPieceFromPointControle(string pointControleId)
        {
            IEnumerable<Piece> listItems = await GetItemsAsync();
            foreach (Piece piece in listItems)
            {
                foreach (SousPiece sousPiece in piece.SousPieces)
                {
                    foreach (PointControle pointControle in sousPiece.PointsControle)
                    {
                        if (string.Equals(pointControleId, pointControle.Id))
                        {
                            return new System.Tuple<Piece, SousPiece>(piece, sousPiece);
                        }
                    }
                }
            }
            return new System.Tuple<Piece, SousPiece>(null, null);
        }

        public override async Task<IEnumerable<Piece>> GetItemsAsync()
        {
            return await GrillesAccessor.GetPiecesByGrilleCotationAsync(Id);
        }

        /// <summary>
        /// Flattens every point of every sub-piece of every loaded piece into a new list, in piece
        /// then sub-piece order; an empty grid gives an empty list.
        /// </summary>
        public async Task<IEnumerable<PointControle>> GetPointsControleAsync()
        {
            List<PointControle> _pointsControle = new List<PointControle>();

            IEnumerable<Piece> listItems = await GetItemsAsync();
            foreach (Piece piece in listItems)
            {
                foreach (SousPiece sousPiece in piece.SousPieces)
                {
                    foreach (PointControle pointControle in sousPiece.PointsControle)
                    {
                        _pointsControle.Add(pointControle);
                    }
                }
            }

            return _pointsControle;
        }

        /// <summary>
        /// Returns null when no point matches, since the helper then yields a tuple of nulls.
        /// </summary>
        public async Task<Piece> GetPieceFromPointControle(string pointControleId)
        {
            System.Tuple<Piece, SousPiece> resultTuple = await GetPieceSousPieceFromPointControle(pointControleId);
            return resultTuple.Item1;
        }

        public async Task<SousPiece> GetSousPieceFromPointControle(string pointControleId)
        {
            System.Tuple<Piece, SousPiece> resultTuple = await GetPieceSousPieceFromPointControle(pointControleId);
            return resultTuple.Item2;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
            PieceName = PieceName ?? DefaultPieceName;
            ElementName = ElementName ?? DefaultElementName;
        }
    }
}
