// Stand-in for the back end's document store (CouchDB-like, behind the web services): keeps in memory what the app pushes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Server
{
    /// <summary>
    /// A PUT or POST stores its JSON body as the document of its id ("_id", else "id", else the path's last part) under
    /// its path less the trailing verbs ("create", "update", "standard", "updatemany") and the id, with a new revision and
    /// the next sequence; a body {"docs": [...]} stores each (a "_deleted" one is removed). A DELETE removes the document
    /// of its path, or those right under it. A GET of a document's path gives it back; a GET of any other path gives the
    /// rows of the documents stored under it from "fromseq" on, in the order of their sequence, with the documents when
    /// "includedoc" is true. Files (attachments, pictures, reports) are kept apart, as sent, under their path.
    /// </summary>
    public class DocumentStore
    {
        private static readonly string[] Verbs = { "create", "update", "standard", "updatemany" };

        private readonly Dictionary<string, Entry> _documents = new Dictionary<string, Entry>();
        private readonly Dictionary<string, KeptFile> _files = new Dictionary<string, KeptFile>();
        private int _sequence;

        private class Entry
        {
            public string Folder;
            public string Id;
            public string Rev;
            public int Sequence;
            public JObject Doc;
        }

        public (int, JToken) Answer(string method, string path, NameValueCollection query, string body)
        {
            if (method == "GET")
            {
                return Get(path, query);
            }
            if (method == "DELETE")
            {
                return Delete(path);
            }
            // Dates are kept as the app wrote them.
            JObject json = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            if (json["docs"] is JArray docs)
            {
                return (200, new JObject { ["responses"] = new JArray(docs.Select(doc => Response(Put(path, (JObject)doc)))) });
            }
            JObject response = Response(Put(path, json));
            response["status"] = 200;
            return (200, response);
        }

        /// <summary>Stores <paramref name="doc"/> as a PUT of <paramref name="path"/> does, and gives its stored form.</summary>
        public JObject Store(string path, JObject doc) => Put(path, doc).Doc;

        /// <summary>The document of <paramref name="path"/> (its folder and id), or null.</summary>
        public JObject Find(string path) => _documents.TryGetValue(path, out Entry entry) ? entry.Doc : null;

        /// <summary>Keeps <paramref name="file"/> under <paramref name="path"/> (null removes it).</summary>
        public void Keep(string path, KeptFile file)
        {
            if (file == null) _files.Remove(path); else _files[path] = file;
        }

        /// <summary>The file kept under <paramref name="path"/>, or null.</summary>
        public KeptFile File(string path) => _files.TryGetValue(path, out KeptFile file) ? file : null;

        /// <summary>The documents stored right under <paramref name="folder"/>, in the order of their sequence.</summary>
        public IEnumerable<JObject> Under(string folder) => _documents.Values.Where(entry => entry.Folder == folder).OrderBy(entry => entry.Sequence).Select(entry => entry.Doc);

        private Entry Put(string path, JObject doc)
        {
            List<string> segments = path.Split('/').ToList();
            while (segments.Count > 1 && Verbs.Contains(segments[segments.Count - 1]))
            {
                segments.RemoveAt(segments.Count - 1);
            }
            string id = (string)(doc["_id"] ?? doc["id"]) ?? segments[segments.Count - 1];
            if (segments[segments.Count - 1] == id)
            {
                segments.RemoveAt(segments.Count - 1);
            }
            string folder = string.Join("/", segments);
            _documents.TryGetValue(folder + "/" + id, out Entry previous);
            var entry = new Entry { Folder = folder, Id = id, Sequence = ++_sequence, Doc = doc };
            entry.Rev = (previous == null ? 1 : int.Parse(previous.Rev.Split('-')[0]) + 1) + "-" + Guid.NewGuid().ToString("N");
            if ((bool?)doc["_deleted"] == true)
            {
                _documents.Remove(folder + "/" + id);
                return entry;
            }
            doc["_rev"] = entry.Rev;
            _documents[folder + "/" + id] = entry;
            return entry;
        }

        private static JObject Response(Entry entry)
        {
            return new JObject { ["id"] = entry.Id, ["rev"] = entry.Rev };
        }

        private (int, JToken) Get(string path, NameValueCollection query)
        {
            if (_documents.TryGetValue(path, out Entry document))
            {
                return (200, document.Doc);
            }
            bool includeDoc = query["includedoc"] == "true";
            int.TryParse(query["fromseq"], out int fromSeq);
            IEnumerable<JObject> rows = _documents.Values
                .Where(entry => (entry.Folder + "/").StartsWith(path + "/") && entry.Sequence >= fromSeq)
                .OrderBy(entry => entry.Sequence)
                .Select(entry => includeDoc
                    ? new JObject { ["id"] = entry.Id, ["key"] = new JArray(entry.Id, entry.Sequence), ["doc"] = entry.Doc }
                    : new JObject { ["id"] = entry.Id, ["key"] = new JArray(entry.Id, entry.Sequence) });
            return (200, new JObject { ["rows"] = new JArray(rows) });
        }

        private (int, JToken) Delete(string path)
        {
            List<string> keys = _documents.Where(pair => pair.Key == path || pair.Value.Folder == path).Select(pair => pair.Key).ToList();
            if (keys.Count == 0)
            {
                return (404, Program.Error("document_not_found", path, 404));
            }
            keys.ForEach(key => _documents.Remove(key));
            return (200, new JObject { ["id"] = path.Split('/').Last(), ["status"] = 200 });
        }
    }

    /// <summary>A file as it was sent (or made): its name, content type and bytes.</summary>
    public class KeptFile
    {
        public string Name;
        public string ContentType;
        public byte[] Bytes;
    }
}
