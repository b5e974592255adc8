using BatMobile.Utils;
using Humanizer;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Decoupage.Model
{
    /// <summary>
    /// Noeud de l'arbre de découpage d'un site.
    /// </summary>
    [System.Serializable]
    public abstract class PartBaseModel : BatMobile.Skeleton.Model.SingleIllustratedDocumentBase, BatMobile.Skeleton.Model.IAncestorChild
    {
        /// <summary>
        /// Returns the defects attached to this node for one module; each subclass decides which
        /// part of the tree it covers.
        /// </summary>
        public abstract Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesByModuleAsync(string moduleId, CancellationToken ct = default);

        public abstract Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesAsync(CancellationToken ct = default);

        public abstract T Resolve<T>(IDecoupageResolver<T> resolver);

        [JsonProperty(nameof(IdRoot))]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        public string Label { get; set; }

        [JsonProperty(nameof(PredecessorId))]
        [Column(nameof(PredecessorId))]
        public string PredecessorId { get; set; }

        /// <summary>
        /// Le parent de ce noeud. Pas de getter car la propriété doit être lue depuis la base de données.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public SectionBaseModel Predecessor
        {
            set
            {
                // A null parent detaches the node. Otherwise only the parent's Id is kept, so the
                // parent must already have its Id when assigned.
                if (value == null)
                {
                    this.PredecessorId = null;
                }
                else
                {
                    this.PredecessorId = value.Id;
                }
            }
        }
        public PartBaseModel() { }

        /// <summary>
        /// Instancie un noeud du découpage.
        /// </summary>
        /// <param name="idRoot">L'identifant du site parent.</param>
        /// <param name="id">L'identifant du noeud.</param>
        public PartBaseModel(string idRoot, string id) : base(id)
        {
            this.IdRoot = idRoot;
        }

        protected Task<SiteModel> GetRootAsync() => Skeleton.Save.LazySerialization.GetAsync<SiteModel>(this.IdRoot);

        /// <summary>
        /// Récupère le predecesseur de ce noeud.
        /// </summary>
        /// <returns>Le noeud prédécesseur.</returns>
        public async Task<SectionBaseModel> GetPredecessorAsync()
        {
            // The parent's type is read from the prefix of its id. A null id, or a prefix matching
            // neither Zone nor Bien, yields null. Zone is tested first.
            if (this.PredecessorId != null)
            {
                //Predecesseur de type Zone
                if (this.PredecessorId.StartsWith(Skeleton.Save.TypeNameHelper.GetServerTypeName(typeof(ZoneModel))))
                {
                    return await Skeleton.Save.LazySerialization.GetAsync<ZoneModel>(this.PredecessorId).NoSync();
                }
                //Predecesseur de type Bien
                else if (this.PredecessorId.StartsWith(Skeleton.Save.TypeNameHelper.GetServerTypeName(typeof(BienModel))))
                {
                    return await Skeleton.Save.LazySerialization.GetAsync<BienModel>(this.PredecessorId).NoSync();
                }
            }
            return null;
        }

        /// <summary>
        /// Permet de récupérer les noeuds du type demandé dans l'arbre de découpage.
        /// </summary>
        public virtual Task<List<T>> GetChildrenOfTypeAsync<T>(CancellationToken ct = default) where T : PartBaseModel
        {
            List<T> results = new List<T>();
            // Base case of the recursive search: a leaf contributes itself only when it is a T,
            // otherwise an empty list. The result is never null.
            if (this is T tSelf)
            {
                results.Add(tSelf);
            }
            return Task.FromResult(results);
        }

        /// <summary>
        /// The ancestor of every node is the site, never the direct parent.
        /// </summary>
        public string GetAncestorId() => this.IdRoot;
    }
}
