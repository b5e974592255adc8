/*
 * Keeps a count per piece id for one rating grid, seeded from the default number of each piece the
 * grid lists. The dictionary is skipped by JSON and persisted instead as a list of key/value pairs
 * through SerializableComposition. Composition stays null until InitCompositionAsync or
 * deserialization fills it. While it is null, AddPiece, RemovePiece and RemovePieceId return
 * false, so CheckCompositionAsync or GetCompositionAsync must run first. GetCompositionAsync hands
 * out copies, so callers never change the stored counts directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using Newtonsoft.Json;

namespace BatMobile.Site.GrillesCotation.Composition
{
    [Serializable]
    public class PiecesComposition
    {
        [JsonProperty("IdGrille")]
        protected string IdGrille { get; set; }

        [JsonIgnore]
        protected Dictionary<string, int> Composition { get; set; }

        [JsonProperty("SerializableComposition")]
        protected List<SerializableObjectDictionary> SerializableComposition
        {
            get
            {
                // An empty or null Composition serializes as null rather than an empty list, so
                // reloading it leaves Composition null.
                return Composition?.Count > 0 ? Composition.Select(item => new SerializableObjectDictionary { Key = item.Key, Value = item.Value }).ToList() : null;
            }
            set
            {
                if (value != null)
                {
                    // A null list leaves Composition untouched; a non-null list replaces it
                    // entirely.
                    Composition = new Dictionary<string, int>();
                    foreach (SerializableObjectDictionary v in value)
                    {
                        // Add throws on a repeated key, and a Value that cannot be converted to
                        // int throws.
                        Composition.Add((string)v.Key, System.Convert.ToInt32(v.Value));
                    }
                }
            }
        }


        protected async Task InitCompositionAsync(GrilleCotation grille)
        {
            // A null grid sets nothing, so Composition can remain null after this call.
            if (grille == null)
                return;
            IdGrille = grille.Id;
            Composition = new Dictionary<string, int>(await GetCompositionFromGrilleAsync(grille));
        }

        protected async Task<Dictionary<string, int>> GetCompositionFromGrilleAsync(GrilleCotation grille)
        {
            Dictionary<string, int> composition = new Dictionary<string, int>();
            if (grille != null)
            {
                foreach (Piece piece in await grille.GetItemsAsync().NoSync())
                {
                    // The first piece with a given id wins. For example, two pieces "A" with
                    // defaults 2 and 3 give A=2.
                    if (!composition.ContainsKey(piece.Id))
                    {
                        composition.Add(piece.Id, piece.DefaultNumber);
                    }
                }
            }
            return composition;
        }


        public async Task<Dictionary<string, int>> GetCompositionAsync(bool isDefault, GrilleCotation grille = null)
        {
            Dictionary<string, int> ret = new Dictionary<string, int>();
            await Task.Run(async () =>
            {
                // A default is asked for and nothing is stored yet: a fresh composition is built
                // from the grid but not kept. A null grid yields an empty dictionary.
                if(isDefault && Composition == null)
                {
                    ret = new Dictionary<string, int>(await GetCompositionFromGrilleAsync(grille));
                }
                else
                {
                    // Otherwise the composition is created lazily and stored. A null grid leaves
                    // Composition null, and the copy below then throws ArgumentNullException.
                    if (Composition == null)
                        await InitCompositionAsync(grille).NoSync();
                    ret = new Dictionary<string, int>(Composition);
                }
            }).NoSync();
            // ret is reassigned inside the lambda, which has completed by this point.
            return ret;
        }

        public async Task CheckCompositionAsync(GrilleCotation grille)
        {
            if (Composition == null)
                await InitCompositionAsync(grille).NoSync();
        }

        public bool AddPiece(string pieceTypeId)
        {
            if (Composition == null)
                return false;
            if (Composition.ContainsKey(pieceTypeId))
            {
                // A known id goes up by one, for example 2 becomes 3; an unknown id starts at 1.
                Composition[pieceTypeId]++;
            }
            else
            {
                Composition.Add(pieceTypeId, 1);
            }
            return true;
        }

        public bool RemovePiece(string pieceTypeId)
        {
            if (Composition == null)
                return false;
            if (Composition.ContainsKey(pieceTypeId))
            {
                    // The count is floored at zero and the entry is kept. An unknown id is ignored
                    // but still returns true.
                    Composition[pieceTypeId] = Math.Max(0, Composition[pieceTypeId] - 1);
            }
            return true;
        }

        public bool RemovePieceId(string pieceTypeId)
        {
            if (Composition == null)
                return false;
            if (Composition.ContainsKey(pieceTypeId))
            {
                // Unlike RemovePiece, the whole entry is dropped, whatever its count.
                Composition.Remove(pieceTypeId);
            }
            return true;
        }

        public void Convert(string idGrille)
        {
            // Only the grid id changes; the existing counts are kept as they are.
            IdGrille = idGrille;
        }
    }
}
