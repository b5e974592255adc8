/*
 * Moves each MyBaseDoc row's old AttachmentsBlob into the newer FileAttachments JSON shape and
 * writes it to FilesAttachmentsBlob. UpdateFilesAttachmentsBlobs is the entry point. It clears the
 * cached Id list, pairs every row Id with its old blob, and turns each blob into the new JSON by
 * filling a text template. It then applies every resulting UPDATE in one transaction. The cached
 * Id list is static state shared by the helper methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Database.Migration
{
    public static class GedAttachmentsMigrator
    {
        #region Constantes
        private const string MY_BASE_DOC = "MyBaseDoc";
        private const string FILES_ATTACHMENTS_BLOB = "FilesAttachmentsBlob";
        private const string DEPRECATED_ATTACHMENTS_BLOB = "AttachmentsBlob";
        /// <summary>
        /// Cached row Ids in ascending order. Null means they have not been read yet in the current
        /// run.
        /// </summary>
        private static List<string> _gedDocIds;
        #endregion

        /// <summary>
        /// Pairs Ids and blobs by position, so it relies on both queries returning the same rows in
        /// the same Id order. Example: Ids [a, b] and blobs [x, y] give {a: x, b: y}.
        /// </summary>
        private static async Task<Dictionary<string, string>> GetGedDocDeprecatedAttachmentsBlobsDictionary()
        {
            List<string> ids = await GetGedDocIds().NoSync();
            List<string> values = await GetGedDocDeprecatedAttachmentsBlobs().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] })
                .ToDictionary(x => x.key, x => x.value);
        }

        private static async Task<List<string>> GetGedDocIds()
        {
            // Ids are cached for one run: UpdateFilesAttachmentsBlobs clears them first, so a run
            // for another user's database reads that database's Ids.
            if (_gedDocIds == null)
            {
                var results = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {MY_BASE_DOC} ORDER BY Id").NoSync();

                _gedDocIds = results.ToList();
            }

            return _gedDocIds;
        }

        private static async Task<List<string>> GetGedDocDeprecatedAttachmentsBlobs()
        {
            // The inner ORDER BY Id gives the same row order as GetGedDocIds, which the positional
            // pairing depends on.
            var results = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT AttachmentsBlob FROM (SELECT Id, AttachmentsBlob FROM {MY_BASE_DOC} ORDER BY Id)").NoSync();

            return results.ToList();
        }

        /// <summary>
        /// Only the last entry of the old attachment dictionary is carried over; with no entries
        /// null is returned and no new blob is written.
        /// </summary>
        private static async Task<string> BuildNewFilesAttachmentsBlob(string deprecatedBlob)
        {
            // Each %name placeholder is swapped for a value below. %id appears twice, as the Key
            // and as FileName, and Replace changes both.
            string blobTemplate = "{\"$type\": \"FileAttachments\", \"Count\": 1, \"SerializableStubs\": [{\"$type\": \"SerializableObjectDictionary\", \"Key\": \"%id\", \"Value\": {\"$type\": \"DefaultAttachmentStub\", \"ActionFlag\": \"None\", \"ContentType\": \"%contenttype\", \"Digest\": \"%digest\", \"FileName\": \"%id\", \"Length\": %length, \"RemotePathV1\": null, \"RevPos\": %revpos, \"Stub\": %stub}}]}";

            ISerializer serializer = SerializerProvider.GetSerializer();
            var deserializedObject = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, Dictionary<string, JToken>>>(deprecatedBlob).NoSync();
            // A null deserialization result is treated like an empty dictionary, so it also yields
            // null.
            var deprecated_attachments = deserializedObject ?? new Dictionary<string, Dictionary<string, JToken>>();

            if (!deprecated_attachments.Any())
            {
                return null;
            }

            if (deprecated_attachments.Any())
            {
                JToken token = default;

                // The template holds a single stub, so only the last entry in enumeration order is
                // used.
                setParameter("id", deprecated_attachments.Last().Key);
                
                // Dictionary.TryGetValue sets token to null when the key is missing, so a field
                // absent from the old entry falls back to its default rather than keeping the
                // previous field's value.
                deprecated_attachments.Last().Value?.TryGetValue("content_type", out token);
                var contentTypeString = token?.ToObject<string>() ?? string.Empty;
                setParameter("contenttype", contentTypeString);

                deprecated_attachments.Last().Value?.TryGetValue("digest", out token);
                var digestString = token?.ToObject<string>() ?? string.Empty;
                setParameter("digest", digestString);

                deprecated_attachments.Last().Value?.TryGetValue("length", out token);
                var lengthInt = token?.ToObject<int>() ?? 0;
                // Numbers and booleans go in as JSON literals, unquoted. A length of 1024 gives
                // "Length": 1024, and a missing stub gives "Stub": false.
                setParameter("length", JsonConvert.SerializeObject(lengthInt));

                deprecated_attachments.Last().Value?.TryGetValue("revpos", out token);
                var revposInt = token?.ToObject<int>() ?? 0;
                setParameter("revpos", JsonConvert.SerializeObject(revposInt));

                deprecated_attachments.Last().Value?.TryGetValue("stub", out token);
                var stubBool = token?.ToObject<bool>() ?? false;
                setParameter("stub", JsonConvert.SerializeObject(stubBool));
            }

            // Each call overwrites blobTemplate, so the replacements build up on the same string.
            string setParameter(string p, string value)
            {
                return blobTemplate = blobTemplate.Replace($"%{p}", value);
            }

            return blobTemplate;
        }

        public static async Task UpdateFilesAttachmentsBlobs()
        {
            try
            {
                var startTime = DateTime.Now;
                // Resets the Id cache so this run reads the current database rather than Ids from
                // an earlier run.
                _gedDocIds = null;

                var queries = new List<string>();
                var tuples = await GetGedDocDeprecatedAttachmentsBlobsDictionary().NoSync();
                foreach (var tuple in tuples)
                {
                    var newBlob = await BuildNewFilesAttachmentsBlob(tuple.Value);
                    if (newBlob == null)
                    {
                        // Rows whose old blob holds no attachment are left unchanged.
                        continue;
                    }
                    // Both the blob and the Id are passed through
                    // SQLiteTools.EscapeCharactersForSQL before being placed inside the quoted SQL
                    // literals.
                    queries.Add($"UPDATE {MY_BASE_DOC} SET {FILES_ATTACHMENTS_BLOB} = '{SQLiteTools.EscapeCharactersForSQL(newBlob)}' WHERE Id = '{SQLiteTools.EscapeCharactersForSQL(tuple.Key)}'");
                }

                // All updates run together in one transaction call.
                await UserSpaceDatabaseManager.Instance.RunInTransaction(queries);

                var duration = (DateTime.Now - startTime).TotalMilliseconds;

                System.Console.WriteLine($"Total migration duration : {duration}ms");
            }
            catch
            {
                // Any exception in the run is only written to the console, so callers see the
                // method return normally.
                System.Console.WriteLine("Erreur pendant la migration");
            }
        }
    }
}
