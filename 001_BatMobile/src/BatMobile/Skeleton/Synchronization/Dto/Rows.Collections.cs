/*
 * Two JSON-bound wrappers, one for untyped Row and one for Row<T>, each hold a list read from the
 * "rows" property and expose indexing, enumeration and the IRows operations. GetLastSeq reads the
 * last key element of the final row as an int. GetDocuments and GetRowIds project the rows into
 * new lists. AddRows appends rows from another wrapper of the same concrete type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BatMobile.CouchDB.Document;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Synchronization.Dto
{
    [JsonObject]
    public class Rows : IEnumerable<Row>, IRows
    {
        /// <summary>
        /// Json.NET fills this private field through the attribute; the initializer gives an empty
        /// list when the JSON has no rows property.
        /// </summary>
        [JsonProperty("rows")]
        private List<Row> rows = new List<Row>();

        public Row this[int index]
        {
            get => rows[index];
            set => rows[index] = value;
        }

        public IEnumerator<Row> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int? GetLastSeq()
        {
            if (rows.Any()) // Row? works for net5, but not for netstandard2
                #pragma warning disable CS8602
            {
                // Key's Last is its final child token, so a key like ["x", 42] yields 42; a null
                // row or key, or a key with no children, gives null.
                return rows.Last()?.Key?.Last?.Value<int>();
            }
            else
            {
                return null;
            }
        }


        public IEnumerable GetDocuments()
        {
            // ToList returns a snapshot rather than a lazy query over the live list.
            return this.Select(row => row.Doc).ToList();
        }

        public IEnumerable<string> GetRowIds()
        {
            return this.Select(row => row.Id).ToList();
        }

        public void AddRows(IRows iRows)
        {
            // Only a non-generic Rows is merged; null or any other IRows, including Rows<T>, is
            // ignored.
            if (iRows is Rows r)
            {
                rows.AddRange(r);
            }
        }

        public int Count()
        {
            return rows.Count();
        }
    }
    [JsonObject]
    public class Rows<T> : IEnumerable<Row<T>>, IRows 
    {
        [JsonProperty("rows")]
        private List<Row<T>> rows = new List<Row<T>>();

        public Row<T> this[int index]
        {
            get => rows[index];
            set => rows[index] = value;
        }

        public IEnumerator<Row<T>> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int? GetLastSeq()
        {
            if (rows.Any()) // Row? works for net5, but not for netstandard2
                #pragma warning disable CS8602
            {
                return rows.Last()?.Key?.Last?.Value<int>();
            }
            else
            {
                return null;
                #pragma warning restore CS8602
            }
        }


        public IEnumerable GetDocuments()
        {
            return this.Select(row => row.Doc).ToList();
        }

        public IEnumerable<string> GetRowIds()
        {
            return this.Select(row => row.Id).ToList();
        }

        public void AddRows( IRows iRows)
        {
            // Only a Rows with exactly the same T is merged; anything else is ignored.
            if (iRows is Rows<T> r)
            {
                rows.AddRange(r);
            }
        }

        public int Count()
        {
            return rows.Count();
        }
    }
}
