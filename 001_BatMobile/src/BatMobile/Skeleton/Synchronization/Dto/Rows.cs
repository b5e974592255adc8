/*
 * Gives JSON shapes for row-based query results. SimpleRows reads a "rows" array and exposes it as
 * an enumerable with index access. Row and Row<T> describe a single row as an id, an optional
 * document and a raw key array. The first types the document as ICouchDBDocument, the second as T.
 */
using System.Collections;
using System.Collections.Generic;
using BatMobile.CouchDB.Document;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Synchronization.Dto
{
    [JsonObject]
    public class SimpleRows<T> : IEnumerable<T>
    {
        /// <summary>
        /// Goes straight to the list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index]
        {
            get => rows[index];
            // Setting by index replaces the entry at that position.
            set => rows[index] = value;
        }

        /// <summary>
        /// Private, but the JsonProperty attribute makes Newtonsoft fill it from "rows". It starts
        /// empty, so a missing key yields zero rows.
        /// </summary>
        [JsonProperty("rows")]
        List<T> rows = new List<T>();

        public IEnumerator<T> GetEnumerator()
        {
            return (IEnumerator<T>)rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Row
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("doc")]
        public ICouchDBDocument? Doc { get; set; }

        [JsonProperty("key")]
        public JArray? Key { get; set; }
    }

    public class Row<T>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("doc")]
        public T? Doc { get; set; }

        [JsonProperty("key")]
        public JArray? Key { get; set; }
    }
}
