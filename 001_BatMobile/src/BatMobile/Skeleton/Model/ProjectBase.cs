/*
 * Abstract project document stored at a path derived from its Id, reporting whether any of its
 * documents awaits synchronization and leaving consistency checks to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Model
{
    [Serializable]
    public abstract class ProjectBase:DocumentBase
    {
        public ProjectBase() : base()
        {

        }

        public ProjectBase(string id):base(id) 
        {
        }

        public override string GetPath()
        {
            // Two projects with the same Id resolve to the same path.
            return PathFactoryBase.ProjectPath(Id);
        }

        internal abstract Task<List<ISavable>> CheckProjectConsistencyAsync();

       
        /// <summary>
        /// Returns true at the first document of the project whose flag is not None. Before
        /// each document it checks the token, and cancellation throws OperationCanceledException.
        /// </summary>
        public virtual async Task<bool> IsSynchroNeeded(CancellationToken ct)
        {
            // The full document list is fetched first, so cancellation is only observed between
            // documents, not during the fetch.
            var savables = await GetDocumentsAsync().NoSync();
                
            foreach (var savable in savables)
            {
                ct.ThrowIfCancellationRequested();
                if (savable.ActionFlag != ActionFlag.None)
                {
                    return true;
                }
            }

            return false;
        }

        public override async Task<IEnumerable<string>> GetDependencies()
        {
            // Materializes the base dependencies into a list, so the sequence is enumerated once
            // before returning.
            return (await base.GetDependencies().NoSync()).ToList();
        }
    }
}
