/*
 * Export pipeline for audit elements that stores its options and tags as serialized blobs next to
 * the base pipeline's data. BeforeSaving lets the base save first, then serializes Options and
 * Tags with TypeNameHandling.Auto. That setting writes a type name wherever an object's runtime
 * type differs from its declared type. Initialize runs the base step, then rebuilds both objects
 * from their blobs, substituting an empty options object or empty dictionary when a blob yields
 * null.
 */
using BatMobile.Database;
using BatMobile.Export;
using BatMobile.Export.Jobs;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Audit.Elements.Export.Options;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.Jobs
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard)]
    public class AuditElementsExportPipeline : ExportPipeline
    {
        /// <summary>
        /// Keeps Options non-null after JSON deserialization; the new modifier hides the base
        /// member of the same name.
        /// </summary>
        [OnDeserialized]
        private new void OnDeserialized(StreamingContext c)
        {
            Options = Options ?? new AuditExportsOptionsDto();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();
            var settings = serializer.BuildDefaultSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.Auto;
            OptionsBlob = await serializer.SerializeAsync(Options, settings).NoSync();
            TagsBlob = await serializer.SerializeAsync(Tags, settings).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            var deserializedObject = await serializer.DeserializeFromInternalObjectAsync<AuditExportsOptionsDto>(OptionsBlob).NoSync();
            this.Options = deserializedObject ?? new AuditExportsOptionsDto();
            var deserializedTags = await serializer.DeserializeFromInternalObjectAsync<Dictionary<ExportPipelineTag, string>>(TagsBlob).NoSync();
            this.Tags = deserializedTags ?? new Dictionary<ExportPipelineTag, string>();
        }
    }
}
