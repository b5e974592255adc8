/*
 * Stores the folder list of one document tree and works out the standard folders each site should
 * have. The list travels in JSON as "FolderList" and in SQLite as FolderListBlob, which
 * BeforeSaving writes and Initialize reads back. GetDefaultFolders builds fixed top-level folders
 * plus per-company subfolders from the site's assignments and drops those already stored.
 * GetAllFolders merges stored and default folders. FolderComparer counts two folders as equal when
 * PathIn and Name match, and GetFolders and GetDefaultFolders use it to remove duplicates.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Serialization;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.GED.Folders
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class GedFolders : DocumentBase
    {
        public static readonly string PREFIX = "GedFolders";

        [JsonProperty("IdRoot")]
        public string IdRoot { get; set; }

        [JsonIgnore, Column("FolderListBlob")]
        public string FolderListBlob { get; set; }

        /// <summary>
        /// Written to JSON but not a table column; in the database it lives in FolderListBlob.
        /// </summary>
        [JsonProperty("FolderList"), Ignore]
        protected List<Folder> FolderList { get; set; }

        public GedFolders()
        { }
        
        /// <summary>
        /// Only this constructor creates FolderList. The parameterless one leaves it null until
        /// OnDeserialized or Initialize sets it.
        /// </summary>
        public GedFolders(string idRoot, string id) : base(id)
        {
            this.IdRoot = idRoot;

            this.FolderList = new List<Folder>();

            SerializationCache.Instance.AddObject(Id, this);
        }

        private async Task<SiteModel> GetRootAsync()
        {
            return await LazySerialization.GetAsync<SiteModel>(IdRoot, null);
        }

        /// <summary>
        /// Removes duplicates by PathIn and Name and keeps the first of each. FolderList itself is
        /// not changed.
        /// </summary>
        public IEnumerable<Folder> GetFolders()
        {
            var comparer = new FolderComparer();
            return FolderList.Distinct(comparer);
        }

        /// <summary>
        /// Every default folder gets this document's Id as ChantierId. ObvobexParBien sits under
        /// RGPA, and the rest of the fixed list sits at the root "\".
        /// </summary>
        public async Task<IEnumerable<Folder>> GetDefaultFolders()
        {
            List<Folder> newFolderList = new List<Folder>
            {
                new Folder(PathFactory.CRReunion, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.BER, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.RNC, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.RGPA, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.RGDC, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.PVS, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.Dashboard, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.Montage, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.Audit, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.PVReception, 0, 0, 0, "\\", this.Id, false),
                new Folder(PathFactory.ObvobexParBien, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.RGPA), this.Id, false)
            };

            var site = await GetRootAsync().NoSync();
            // Each provider's company gets a subfolder under RNC, RGPA, RGDC and CRReunion.
            // Companies that resolve to null are skipped.
            var prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(site.Id).NoSync();

            foreach (var prestataire in prestataires)
            {
                var ent = await prestataire.GetEntrepriseAsync();

                if (ent == null)
                    continue;

                var oprEntrepriseFolder = new Folder(ent.Nom, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.RNC), this.Id, false);
                newFolderList.Add(oprEntrepriseFolder);

                var obvobexEntrepriseFolder = new Folder(ent.Nom, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.RGPA), this.Id, false);
                newFolderList.Add(obvobexEntrepriseFolder);

                var gdcEntrepriseFolder = new Folder(ent.Nom, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.RGDC), this.Id, false);
                newFolderList.Add(gdcEntrepriseFolder);

                var crEntrepriseFolder = new Folder(ent.Nom, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.CRReunion), this.Id, false);
                newFolderList.Add(crEntrepriseFolder);
            }

            // Intervenants add only a CRReunion subfolder, which repeats a provider's folder when
            // both share a company name.
            var intervenants = await AssignationsAccessor.GetIntervenantsByChantierAsync(site.Id).NoSync();

            foreach (var intervenant in intervenants)
            {
                var ent = await intervenant.GetEntrepriseAsync();

                if (ent == null)
                    continue;

                var crEntrepriseFolder = new Folder(ent.Nom, 0, 0, 0, GedTools.CombineForGed("\\", PathFactory.CRReunion), this.Id, false);
                newFolderList.Add(crEntrepriseFolder);
            }

            var folderComparer = new FolderComparer();

            // Companies with the same Nom collapse to one folder per parent. Folders already in
            // FolderList are dropped, so if RNC is stored at "\", the RNC default is left out.
            // ToList fixes the result so that later edits to FolderList do not change it.
            return newFolderList.Distinct(folderComparer).Where(folder => !FolderList.Contains(folder, folderComparer)).ToList();
        }

        /// <summary>
        /// When defaultFolders is passed, the site and assignment lookups are skipped. Union here
        /// uses Folder's default equality rather than FolderComparer.
        /// </summary>
        public async Task<IEnumerable<Folder>> GetAllFolders(IEnumerable<Folder> defaultFolders = null)
        {
            return this.GetFolders().Union(defaultFolders ?? await GetDefaultFolders());
        }

        public void AddRange(IEnumerable<Folder> folders)
        {
            this.FolderList.AddRange(folders);
        }

        public void Add(Folder folder)
        {
            this.FolderList.Add(folder);
        }

        /// <summary>
        /// List.Remove uses Folder's default equality, so only the same instance taken from
        /// FolderList is removed. A copy with equal fields is not.
        /// </summary>
        public void Remove(Folder folder)
        {
            this.FolderList.Remove(folder);
        }

        /// <summary>
        /// Changes the given instance only. The new name is stored when that instance belongs to
        /// FolderList and the document is saved afterwards.
        /// </summary>
        public void Rename(Folder folder, string folderName)
        {
            folder.Name = folderName;
        }

        /// <summary>
        /// Ensures FolderList is non-null after JSON that lacks the "FolderList" key.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            FolderList = FolderList != null ? FolderList : new List<Folder>();
        }

        /// <summary>
        /// The base fields are prepared first, then the folder list is serialized into
        /// FolderListBlob.
        /// </summary>
        public override async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            this.FolderListBlob = await serializer.SerializeAsync(this.FolderList, null);
        }

        /// <summary>
        /// A null result falls back to an empty list, so the other methods can use FolderList
        /// without null checks.
        /// </summary>
        public override async Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            await base.Initialize(serializer);
            var folderList = await serializer.DeserializeFromInternalObjectAsync<List<Folder>>(this.FolderListBlob, null);
            this.FolderList = folderList != null ? folderList : new List<Folder>();
        }
    }

    public class FolderComparer : IEqualityComparer<Folder>
    {
        /// <summary>
        /// A null on either side is never equal, even when both are null. Otherwise PathIn and Name
        /// are compared ordinally and with case sensitivity.
        /// </summary>
        public bool Equals(Folder folder1, Folder folder2)
        {
            return folder1 != null &&
                   folder2 != null &&
                   string.Equals(folder1.PathIn, folder2.PathIn) &&
                   string.Equals(folder1.Name, folder2.Name);
        }

        /// <summary>
        /// Hashes only the length of Name, which is consistent with Equals because equal folders
        /// share a Name. For example, "Plans" and "Notes" both hash to 5 and are then told apart by
        /// Equals. Name must be non-null here.
        /// </summary>
        public int GetHashCode(Folder folder)
        {
            return folder != null ? folder.Name.Length : 0;
        }
    }
}
