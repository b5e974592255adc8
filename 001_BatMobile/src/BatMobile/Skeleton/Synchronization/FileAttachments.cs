/*
 * Tracks a document's file attachments as stubs keyed by file name, each carrying the pending
 * action for its file. New files are queued for upload, and already stored files are marked for
 * removal rather than dropped. For JSON, the stub map is exposed as a list of key/value pairs, and
 * the map is rebuilt from that list on read. Clone gives each stub its own copy through the stub's
 * Clone.
 */
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Synchronization
{
    [Serializable]
    public class FileAttachments : IAttachments, ICloneable<IAttachments>
    {
        /// <summary>
        /// Keyed by file name. Every mutator depends on it being non-null.
        /// </summary>
        [JsonIgnore]
        protected Dictionary<string, IAttachment> Stubs { get; set; }

        [JsonProperty("SerializableStubs")]
        public List<SerializableObjectDictionary> SerializableStubs
        {
            // Serializes to null rather than an empty list when there are no stubs.
            get => Stubs != null && Stubs.Count > 0
                ? Stubs.Select((item) => new SerializableObjectDictionary() { Key = item.Key, Value = item.Value }).ToList()
                : null;
            set
            {
                // The setter replaces the whole map. When keys repeat, the first pair is kept and
                // later ones are skipped.
                Stubs = new Dictionary<string, IAttachment>();
                if (value != null)
                {
                    foreach (SerializableObjectDictionary item in value)
                    {
                        if (!Stubs.ContainsKey(item.Key as string))
                        {
                            Stubs.Add(item.Key as string, item.Value as IAttachment);
                        }
                    }
                }
            }
        }

        public FileAttachments()
        {
            Stubs = new Dictionary<string, IAttachment>();
        }

        public void AddStub(string fileName, bool import = false)
        {
            // A null name is only traced. Execution continues, and the check below then skips it.
            if (fileName == null)
            {

                DebugHelper.ConsoleTrace("Erreur durant la prise de photo, fichier sans nom !", DebugHelper.TraceType.Crash);
            }

            // Null, empty or already present names add nothing, so an existing stub is never
            // overwritten.
            if (!string.IsNullOrEmpty(fileName) && !Stubs.ContainsKey(fileName))
            {
                // Imported files start with no pending action, while others are flagged for
                // update. The MIME type is derived from the extension.
                Stubs.Add(fileName, new DefaultAttachmentStub()
                {
                    ActionFlag = import ? ActionFlag.None : ActionFlag.ToUpdate,
                    FileName = fileName,
                    ContentType = MIME.tryGetMIMEType(System.IO.Path.GetExtension(fileName))
                });
            }
        }

        public void AddStub(string fileName, IAttachment stub)
        {
            if (fileName == null)
            {
                DebugHelper.ConsoleTrace("Erreur", DebugHelper.TraceType.Crash);
            }

            // A null stub or an already present name is ignored silently.
            if (fileName != null && !Stubs.ContainsKey(fileName) && stub != null)
            {
                Stubs.Add(fileName, stub);
            }
        }

        public void RemoveOrMarkStub(string filename)
        {
            if (Stubs != null && Stubs.TryGetValue(filename, out var stub) && stub is ICouchDBAttachmentStub dbAttachment)
            {
                // A stub with no stored revision is dropped outright. A stored one stays and is
                // flagged for removal so the deletion can be synchronized.
                if (dbAttachment.RevPos <= 0)
                {
                    Stubs.Remove(filename);
                }
                else
                {
                    dbAttachment.ActionFlag = ActionFlag.ToRemove;
                }
            }
        }

        public void RemoveStub(string filename)
        {
            // Only CouchDB stubs are removed. Other stub types stay in the map.
            if (Stubs != null && Stubs.TryGetValue(filename, out var stub) && stub is ICouchDBAttachmentStub dbAttachment)
            {
                Stubs.Remove(filename);
            }
        }

        public IDictionary<string, IAttachment> GetAll()
        {
            // Returns a new dictionary, so callers can't change the map itself. The stub objects
            // are still shared.
            return new Dictionary<string, IAttachment>(Stubs);
        }

        public int Count
        {
            get
            {
                return Stubs.Count;
            }
        }

        public bool Any(string fileName)
        {
            return Stubs.ContainsKey(fileName);
        }

        public IAttachments Clone()
        {
            // Each stub is cloned through its own Clone, so changes to the copy's stubs don't
            // reach this instance.
            return new FileAttachments()
            {
                Stubs = Stubs.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Clone())
            };
        }
    }
}
