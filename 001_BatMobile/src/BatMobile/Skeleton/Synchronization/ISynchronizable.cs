/*
 * Extends ICouchDBDocument with a ToDelete flag, local and full async deletion, and async lookups
 * of related documents and dependency ids.
 */
using BatMobile.CouchDB.Document;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization
{
    public interface ISynchronizable : ICouchDBDocument
    {
        bool ToDelete { get; }

        Task DeleteLocalAsync();

        System.Threading.Tasks.Task DeleteAsync();

        System.Threading.Tasks.Task<IEnumerable<ISynchronizable>> GetDocumentsAsync();

        System.Threading.Tasks.Task<IEnumerable<string>> GetDependencies();
    }
}
