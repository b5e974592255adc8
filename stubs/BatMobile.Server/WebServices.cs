// Stand-in for the back end's web services whose callers read another shape than the document store's rows: each
// answers from the store what the app's caller deserializes (see notes/server-api.md), and keeps what is posted.
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Server
{
    public static class WebServices
    {
        /// <summary>
        /// The answer to <paramref name="method"/> <paramref name="path"/> (under webservices/) on the space <paramref name="db"/>,
        /// or null where the document store's answer is the one the app reads.
        /// </summary>
        public static (int, JToken)? Answer(DocumentStore store, string method, string path, string db, string user, string body)
        {
            string folder = db + "/" + path;
            if (method == "GET" && path == "structureservices")
            {
                // SitesStructure: "Root" holds the ids of the space's sites.
                return (200, store.Find(folder + "/SitesStructure") ?? new JObject
                {
                    ["_id"] = "SitesStructure",
                    ["Structure"] = new JObject { ["Root"] = new JArray(store.Under(db + "/chantierservices/infos").Select(site => site["_id"] ?? site["id"])) }
                });
            }
            if (method == "GET" && (path == "chantierservices/v2/affectations" || path == "sitegroupservices/v2/affectations"))
            {
                // A dictionary of the affectations by their key.
                return (200, new JObject(store.Under(folder).Select(doc => new JProperty((string)(doc["_id"] ?? doc["id"]), doc))));
            }
            if (method == "GET" && (path == "referentielservices/users/v2/abstractusers" || path == "referentielservices/users/v2/abstractusers/clients"))
            {
                return (200, new JArray(store.Under(folder)));
            }
            if (method == "GET" && path == "databaseservices/applicationtemplate")
            {
                // The app's own default colour, unless a template was put.
                return (200, store.Find(folder + "/template") ?? new JObject { ["CustomTileColor"] = "#5263D5" });
            }
            if (method == "GET" && path.StartsWith("databaseservices/metadata/"))
            {
                // SerializedServerState: the server is on; its sequence hash never changes (no reset of the app's sequences).
                return (200, new JObject { ["Name"] = db, ["Status"] = "On", ["Message"] = "", ["SequenceHash"] = "stand-in" });
            }
            if (method == "GET" && (path == "databaseservices/applicationmodules" || path == "gpaservices/module"))
            {
                return (404, Program.Error("document_not_found", path, 404));
            }
            if (method == "GET" && path == "chantierservices/favorites")
            {
                return (200, Favorites(store, db, user));
            }
            if (method == "POST" && (path == "chantierservices/favorites/add" || path == "chantierservices/favorites/remove"))
            {
                JObject favorites = Favorites(store, db, user);
                var ids = ((JArray)favorites["Chantiers"]).Select(id => (string)id).ToList();
                var given = ((JArray)JObject.Parse(body)["Chantiers"] ?? new JArray()).Select(id => (string)id);
                ids = path.EndsWith("add") ? ids.Union(given).ToList() : ids.Except(given).ToList();
                favorites["Chantiers"] = new JArray(ids);
                return (200, store.Store(db + "/chantierservices/favorites", favorites));
            }
            if (path.StartsWith("exportservices/"))
            {
                return Export(store, method, path, db, user, body);
            }
            return null;
        }

        private static JObject Favorites(DocumentStore store, string db, string user)
        {
            string id = "FavoriteChantiers_" + user;
            return store.Find(db + "/chantierservices/favorites/" + id) ?? new JObject { ["_id"] = id, ["Chantiers"] = new JArray() };
        }

        /// <summary>
        /// An export asked (POST, or PUT for audits) gives its pipeline, kept with the options posted; no report is made
        /// here, so the pipeline has no job. The reports inbox reads the list of pipelines kept.
        /// </summary>
        private static (int, JToken) Export(DocumentStore store, string method, string path, string db, string user, string body)
        {
            string pipelines = db + "/exportservices/pipelines";
            if (method == "GET" && path == "exportservices/pipelines")
            {
                return (200, new JArray(store.Under(pipelines)));
            }
            if (method == "GET")
            {
                JObject found = store.Find(db + "/" + path);
                return found == null ? (404, Program.Error("document_not_found", path, 404)) : (200, found);
            }
            if (path.StartsWith("exportservices/ged/"))
            {
                return (200, new JObject { ["Results"] = new JArray() });
            }
            string[] parts = path.Split('/');
            var pipeline = new JObject
            {
                ["_id"] = Guid.NewGuid().ToString("N"), ["Name"] = parts[1], ["Date"] = DateTime.UtcNow.ToString("o"), ["Username"] = user,
                ["ExporterVersion"] = "stand-in", ["IdRoot"] = parts.Skip(2).FirstOrDefault(p => p != "forms" && p != "archived" && !p.StartsWith("pv")),
                ["Options"] = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }),
                ["Tags"] = new JObject(), ["Jobs"] = new JArray()
            };
            return (200, store.Store(pipelines, pipeline));
        }
    }
}
