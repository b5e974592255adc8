// Stand-in for the back end's web services whose callers read another shape than the document store's rows: each
// answers from the store what the app's caller deserializes, and keeps what is posted.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Server
{
    public static class WebServices
    {
        /// <summary>The report of an export route's part (the last such part of its path names it).</summary>
        private static readonly Dictionary<string, string> Reports = new Dictionary<string, string>
        {
            ["reserves"] = "RapportReserves", ["forms"] = "FicheReserve", ["pvdelivery"] = "PVLivraison", ["pvanticipated"] = "PVAnticipe",
            ["pvkeys"] = "PVCles", ["pvkeyspsla"] = "PVClesPsla", ["pvdeliverysyndic"] = "PVLivraisonSyndic", ["pvkeyssyndic"] = "PVClesSyndic",
            ["pvreception"] = "PVReception", ["pvreceptionlot"] = "PVReceptionLot", ["siteminutes"] = "CompteRenduReunion",
            ["archived"] = "ArchiveSiteMinutes", ["audit"] = "Audit"
        };

        /// <summary>
        /// The answer to <paramref name="method"/> <paramref name="path"/> (under webservices/) on the space <paramref name="db"/>,
        /// or null where the document store's answer is the one the app reads. <paramref name="host"/> is the stand-in's own address.
        /// </summary>
        public static (int, JToken)? Answer(DocumentStore store, string method, string path, string db, string user, string body, string host)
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
                return Export(store, method, path, db, user, body, host);
            }
            return null;
        }

        private static JObject Favorites(DocumentStore store, string db, string user)
        {
            string id = "FavoriteChantiers_" + user;
            return store.Find(db + "/chantierservices/favorites/" + id) ?? new JObject { ["_id"] = id, ["Chantiers"] = new JArray() };
        }

        /// <summary>
        /// An export asked (POST, or PUT for audits) gives its pipeline, kept with the options posted, and one finished job
        /// whose file is made here from them (the report renderer is not rebuilt): a PDF of the options as text when PDF is
        /// among the formats asked (or none is), else that text, downloaded without a token from the job's direct link. The
        /// reports inbox reads the list of pipelines kept; a job added to the documents (GED) of its site keeps its file there.
        /// </summary>
        private static (int, JToken) Export(DocumentStore store, string method, string path, string db, string user, string body, string host)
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
            string[] parts = path.Split('/');
            if (path.StartsWith("exportservices/ged/"))
            {
                var jobs = store.Under(pipelines).SelectMany(pipe => pipe["Jobs"]).ToList();
                return (200, new JObject { ["Results"] = new JArray(JObject.Parse(body)["Jobs"].Select(id => ToGed(store, db, parts[2], jobs.FirstOrDefault(job => (string)job["_id"] == (string)id), (string)id))) });
            }
            // exportservices/<route>/<site>[/<container>]: the route's last part names the report.
            int route = Array.FindLastIndex(parts, Reports.ContainsKey);
            string report = Reports[parts[route]], pipelineId = Guid.NewGuid().ToString("N"), jobId = Guid.NewGuid().ToString("N"), now = DateTime.UtcNow.ToString("o");
            JObject options = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            var formats = options["Formats"]?.ToList() ?? new List<JToken>();
            bool pdf = formats.Count == 0 || formats.Any(f => f.ToString() == "PDF" || f.ToString() == "1");
            JToken format = pdf ? "PDF" : formats[0];
            string name = (string)options["Name"] ?? report, text = report + ": " + name + "\n\n" + options.ToString(Formatting.Indented);
            var file = new KeptFile { Name = name + (pdf ? ".pdf" : ".txt"), ContentType = pdf ? "application/pdf" : "text/plain", Bytes = pdf ? Pdf(text) : Encoding.UTF8.GetBytes(text) };
            string link = "files/" + jobId + (pdf ? ".pdf" : ".txt");
            store.Keep(link, file);
            var tags = (JObject)options["Tags"]?.DeepClone() ?? new JObject();
            (tags["Type"], tags["ExportPipelineId"], tags["GenerationDate"]) = (report, pipelineId, now);
            var job = new JObject
            {
                ["_id"] = jobId, ["ancestorId"] = pipelineId, ["Name"] = name, ["Tags"] = tags, ["FileFormat"] = format, ["Length"] = file.Bytes.Length,
                ["ExportStatus"] = "Finished", ["Progress"] = 100, ["DirectLink"] = host + "/" + link, ["IsVisible"] = true, ["DataFetchDate"] = now,
                ["ExpirationDate"] = DateTime.UtcNow.AddDays(30).ToString("o"), ["FollowUp"] = new JArray(), ["Dependencies"] = new JArray()
            };
            var pipeline = new JObject
            {
                ["_id"] = pipelineId, ["Name"] = parts[1], ["Date"] = now, ["Username"] = user, ["ExporterVersion"] = "stand-in", ["IdRoot"] = parts.ElementAtOrDefault(route + 1),
                ["ExportType"] = report, ["Options"] = options, ["Tags"] = new JObject { ["ContainerId"] = parts.ElementAtOrDefault(route + 2) },
                ["Jobs"] = new JArray(store.Store(db + "/exportservices/jobs/" + pipelineId, job))
            };
            return (200, store.Store(pipelines, pipeline));
        }

        /// <summary>
        /// Adds <paramref name="job"/>'s file to the documents of <paramref name="site"/>: a document at the root folder ("\\"),
        /// listed by the site's geds, its file kept where the documents page downloads it (geds/v2/&lt;id&gt;/attachment/&lt;name&gt;).
        /// </summary>
        private static JObject ToGed(DocumentStore store, string db, string site, JToken job, string jobId)
        {
            string geds = db + "/chantierservices/" + site + "/geds", id = "report-" + jobId;
            KeptFile file = job == null ? null : store.File(new Uri((string)job["DirectLink"]).AbsolutePath.Trim('/'));
            if (file == null || store.Find(geds + "/" + id) != null)
            {
                return new JObject { ["JobId"] = jobId, ["State"] = file == null ? "NOT_COMPATIBLE_JOB" : "EXISTING_JOB_DOC" };
            }
            store.Keep("chantierservices/" + site + "/geds/v2/" + id + "/attachment/" + file.Name, file);
            string now = DateTime.UtcNow.ToString("o");
            var doc = new JObject
            {
                ["_id"] = id, ["AttachmentName"] = file.Name, ["AttachmentType"] = file.ContentType, ["AttachmentCreationTime"] = now, ["RelativePath"] = "\\",
                ["ancestorId"] = site, ["LastModificationTime"] = now, ["_attachments"] = new JObject { [file.Name] = Stub(file) }
            };
            return new JObject { ["JobId"] = jobId, ["Doc"] = store.Store(geds, doc), ["State"] = "Successful" };
        }

        /// <summary>The attachment stub of <paramref name="file"/>, as a document's "_attachments" holds it.</summary>
        internal static JObject Stub(KeptFile file)
        {
            return new JObject { ["content_type"] = file.ContentType, ["revpos"] = 1, ["length"] = file.Bytes.Length, ["digest"] = "md5-" + Convert.ToBase64String(MD5.HashData(file.Bytes)) };
        }

        /// <summary>A one-page PDF showing the lines of <paramref name="text"/> (Helvetica, Latin-1), the page as tall as they need.</summary>
        private static byte[] Pdf(string text)
        {
            string[] lines = text.Split('\n');
            int height = 30 + 11 * lines.Length;
            string content = "BT /F1 9 Tf 11 TL 30 " + (height - 10) + " Td "
                + string.Concat(lines.Select(line => "(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").TrimEnd('\r') + ") ' ")) + "ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 " + height + "] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            offsets.ForEach(offset => pdf.Append(offset.ToString("D10") + " 00000 n \n"));
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
