/*
 * Provides the HTTP helpers shared by element collections. Add, remove, create and commit post a
 * JSON body; delete and single-item get use a URL formatted with an id; get-all reads the whole
 * collection. URLs are virtual properties that subclasses override, and the item and commit
 * templates hold a {0} placeholder that string.Format fills with the item id. Get-all either makes
 * one call with limit -1 or pages through ChunkGetAllAsync, which merges the pages into the first
 * result object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;

namespace BatMobile.Synchronization.Services
{
    public abstract class ElementsServiceBase : SpacedService
    {
        protected virtual string ItemsRelativeUrl => RelativeUrl;
        protected virtual string ItemRelativeUrl => UrlBuilder.Combine(RelativeUrl, "{0}");
        protected virtual string CreateRelativeUrl => UrlBuilder.Combine(new string[] { RelativeUrl, "create" });
        /// <summary>
        /// Built on ItemRelativeUrl, so it inherits that property's {0} placeholder unless a
        /// subclass overrides either one.
        /// </summary>
        protected virtual string CommitRelativeUrl => UrlBuilder.Combine(new string[] { ItemRelativeUrl, "update" });

        protected virtual async Task<T> AddAsync<T>(JObject body, string customService = null, CancellationToken cancellationToken = default)
        {
            // customService replaces RelativeUrl as the base, and "add" is appended to whichever
            // base is used.
            return await PostAsync<T>(body, UrlBuilder.Combine(customService ?? RelativeUrl, "add"), cancellationToken: cancellationToken);
        }

        protected virtual async Task<T> RemoveAsync<T>(JObject body, string customService = null, CancellationToken cancellationToken = default)
        {
            return await PostAsync<T>(body, UrlBuilder.Combine(customService ?? RelativeUrl, "remove"), cancellationToken: cancellationToken);
        }

        protected virtual async Task<T> CreateAsync<T>(JObject body, CancellationToken cancellationToken = default)
        {
            return await PostAsync<T>(body, CreateRelativeUrl, cancellationToken: cancellationToken);
        }

        protected virtual async Task<T> CommitAsync<T>(string objectId, JObject body, string customService = null, CancellationToken cancellationToken = default)
        {
            // A non-null customService is used as the full URL, unchanged; otherwise the commit
            // template is formatted with objectId.
            return await PostAsync<T>(body, customService ?? GetRealCommitItemServiceUrl(objectId), cancellationToken: cancellationToken);
        }

        protected virtual async Task<StandardResponse> DeleteAsync(string objectId, CancellationToken cancellationToken = default)
        {
            return await DeleteAsync<StandardResponse>(GetRealItemServiceUrl(objectId), cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Page size for chunked get-all; a page that returns exactly this many rows triggers
        /// another request.
        /// </summary>
        private const int GET_ALL_CHUNK_SIZE = 10000;

        protected virtual async Task<Rows<T>> GetAllAsync<T>(bool includeDoc = true, int fromSequence = 0, bool shouldChunk = false, CancellationToken cancellationToken = default)
        {
            Func<int, int, Task<IRows>> getAllAction = async (from, limit) =>
                await base.GetAsync<Rows<T>>(ItemsRelativeUrl, GetQueryParamsForGetAll(includeDoc, from, limit), cancellationToken: cancellationToken);
            // Unchunked reads send a single request with limit -1.
            IRows result = shouldChunk
                ? await ChunkGetAllAsync(fromSequence, getAllAction)
                : await getAllAction(fromSequence, -1);
            // The as cast yields null if the response object is not a Rows<T>.
            return result as Rows<T>;
        }

        protected virtual async Task<Rows> GetAllAsync(bool includeDoc = true, int fromSequence = 0, bool shouldChunk = false, CancellationToken cancellationToken = default)
        {
            Func<int, int, Task<IRows>> getAllAction = async (from, limit) =>
                await base.GetAsync<Rows>(ItemsRelativeUrl, GetQueryParamsForGetAll(includeDoc, from, limit), cancellationToken: cancellationToken);
            IRows result = shouldChunk
                ? await ChunkGetAllAsync(fromSequence, getAllAction)
                : await getAllAction(fromSequence, -1);
            return result as Rows;
        }

        /// <summary>
        /// includedoc is sent as lowercase "true" or "false", and fromseq is clamped so that a
        /// negative start becomes 0.
        /// </summary>
        protected List<KeyValuePair<string, string>> GetQueryParamsForGetAll(bool includeDoc, int fromSequence, int limit) => WSConsts.GetQueryParams(WSConsts.GetQueryParam("includedoc", includeDoc.ToString().ToLower()),
                WSConsts.GetQueryParam("fromseq", Math.Max(fromSequence, 0).ToString()),
                WSConsts.GetQueryParam("limit", limit.ToString()));

        protected virtual async Task<T> GetAsync<T>(string id)
        {
            return await base.GetAsync<T>(GetRealItemServiceUrl(id));
        }

        public string GetRealItemServiceUrl(string itemId) => string.Format(ItemRelativeUrl, itemId);

        public string GetRealCommitItemServiceUrl(string itemId) => string.Format(CommitRelativeUrl, itemId);

        /// <summary>
        /// Each request starts one past the last sequence of the previous page, and rows are
        /// appended onto the first page's object, which is the one returned. For example, 25,000
        /// rows from sequence 0 take three requests returning 10,000, 10,000 and 5,000 rows;
        /// exactly 20,000 rows need a third request that returns 0 rows and ends the loop.
        /// </summary>
        protected async Task<IRows> ChunkGetAllAsync(int fromSequence, Func<int, int, Task<IRows>> actionAsync)
        {
            IRows rows = null;
            int chunkFromSequence = fromSequence;
            int chunkRealSize = 0;
            do
            {
                var sequenceRows = await actionAsync(chunkFromSequence, GET_ALL_CHUNK_SIZE);
                if (rows == null) {
                    rows = sequenceRows;
                } else {
                    rows.AddRows(sequenceRows);
                }
                chunkRealSize = sequenceRows.Count();
                // A missing last sequence counts as 0, so the next page starts at 1.
                chunkFromSequence = sequenceRows.GetLastSeq().GetValueOrDefault() + 1;
            } while (chunkRealSize == GET_ALL_CHUNK_SIZE);

            return rows;
        }

        /// <summary>
        /// Passes null for both the space source id and the client config.
        /// </summary>
        protected ElementsServiceBase() : base(null, clientConfig: null)
        {
        }
    }
}
