/*
 * Inner node of the site split tree that can hold zones, plans and other parts. Children are found
 * by querying parts by section id. ChildrenIds stores their preferred display order and is kept in
 * JSON, and in SQLite through a blob written in BeforeSaving and read in Initialize.
 * GetChildrenOfTypeAsync walks the subtree depth-first, one query per section. GetDocumentsAsync
 * instead loads every part of the site once and recurses over that list by PredecessorId, so the
 * rest of the walk issues no further part queries.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Utils;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Site.Decoupage.Model
{
    [System.Serializable]
    public abstract class SectionBaseModel : PartBaseModel
    {
        /// <summary>
        /// SQLite storage for ChildrenIds, produced by BeforeSaving and consumed by Initialize.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(ChildrenIdsBlobs))]
        public string ChildrenIdsBlobs { get; set; }

        /// <summary>
        /// Preferred order of this section's children by id; it lists ids only and need not name
        /// every child.
        /// </summary>
        [JsonProperty(nameof(ChildrenIds))]
        [Ignore]
        protected List<string> ChildrenIds { get; set; }

        public SectionBaseModel() { }

        /// <summary>
        /// Passes a null id to the base constructor.
        /// </summary>
        public SectionBaseModel(string idRoot) : base(idRoot, null)
        {
            this.Photo = new PieceJointe();
        }

        public SectionBaseModel(string idRoot, string id) : base(idRoot, id)
        {
            this.Photo = new PieceJointe();
            this.ChildrenIds = new List<string>();
        }

        /// <summary>
        /// Returns every part of the site, not only this section's descendants; GetDocumentsAsync
        /// filters them in memory.
        /// </summary>
        protected Task<IEnumerable<PartBaseModel>> LoadAllAbstractProjectsAsync() => PartsAccessor.GetPartsBySiteAsync(this.IdRoot);
        /// <summary>
        /// Children listed in ChildrenIds come first, in that order, followed by the unlisted ones
        /// sorted by Label. Example: ChildrenIds [B, A], children A, B, C labeled "x" and D labeled
        /// "a" gives B, A, D, C. Listed ids with no matching child are skipped, and duplicate child
        /// ids from the query make ToDictionary throw.
        /// </summary>
        public async Task<IEnumerable<PartBaseModel>> LoadAbstractProjectsAsync(CancellationToken ct = default)
        {
            IEnumerable<PartBaseModel> allChildren = await PartsAccessor.GetPartsBySectionAsync(this.Id).NoSync();
            var childrenToSort = allChildren.ToDictionary(c => c.Id, c => c);
            List<PartBaseModel> sortedChildren = new List<PartBaseModel>();

            foreach(string childId in ChildrenIds)
            {
                if (childrenToSort.ContainsKey(childId))
                {
                    sortedChildren.Add(childrenToSort[childId]);
                    // Removing the entry means an id listed twice is added once, and leaves only
                    // unlisted children for the sorted tail.
                    childrenToSort.Remove(childId);
                }
            }

            return sortedChildren.Concat(childrenToSort.Values.OrderBy(v => v.Label)).ToList();
        }

        public async Task<IEnumerable<SectionBaseModel>> LoadSectionBaseModelsAsync(CancellationToken ct = default)
        {
            return await PartsAccessor.GetSectionsBySectionAsync(this.Id).NoSync();
        }

        /// <summary>
        /// Pre-order traversal: this node comes first if it is a T, then each child's subtree in
        /// the order given by LoadAbstractProjectsAsync.
        /// </summary>
        public override async Task<List<T>> GetChildrenOfTypeAsync<T>(CancellationToken ct = default)
        {
            var children = await base.GetChildrenOfTypeAsync<T>(ct).NoSync();
            
            foreach(PartBaseModel child in await LoadAbstractProjectsAsync(ct).NoSync())
            {
                // Cancellation is checked before descending into each child.
                ct.ThrowIfCancellationRequested();
                children.AddRange(await child.GetChildrenOfTypeAsync<T>(ct).NoSync());
            }
            return children;
        }

        public override async Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesByModuleAsync(string moduleId, CancellationToken ct = default)
        {
            return await ReservesAccessor.GetReservesBySectionAndModuleAsync(Id, moduleId).NoSync();
        }

        public override async Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesAsync(CancellationToken ct = default)
        {
            return await ReservesAccessor.GetReservesBySectionAsync(this.Id).NoSync();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // Restores the defaults that the two-argument constructor sets, for instances created
            // by JSON deserialization.
            this.Photo = this.Photo ?? new PieceJointe();
            this.ChildrenIds = this.ChildrenIds ?? new List<string>();
        }

        public override async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            this.ChildrenIdsBlobs = await serializer.SerializeAsync(this.ChildrenIds).NoSync();
        }

        public override async Task Initialize(SDK.Serialization.ISerializer serializer)
        {
            await base.Initialize(serializer);

            // An empty list replaces a null deserialization result, so LoadAbstractProjectsAsync
            // can iterate ChildrenIds after loading from SQLite.
            this.ChildrenIds = 
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(this.ChildrenIdsBlobs)
                ?? new List<string>();
        }

        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            // One site-wide query; the recursion below reuses its result.
            return await GetDocumentsAsync(await LoadAllAbstractProjectsAsync().NoSync()).NoSync();
        }

        public virtual async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync(IEnumerable<PartBaseModel> allProjects)
        {
            List<ISynchronizable> documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());

            // Only direct children, whose PredecessorId equals this Id, are visited. Sections
            // recurse with the same preloaded list, while other parts use their own
            // GetDocumentsAsync. Null entries are skipped because p?.PredecessorId yields null.
            foreach (PartBaseModel project in allProjects.Where(p => string.Equals(p?.PredecessorId, this.Id)))
            {
                if(project is SectionBaseModel iSection)
                {
                    documents.AddRange(await iSection.GetDocumentsAsync(allProjects).NoSync());
                }
                else
                {
                    documents.AddRange(await project.GetDocumentsAsync().NoSync());
                }
            }

            return documents;
        }
    }
}
