/*
 * Persists an export job whose options are ObvobexPVExportsOptionsDto. BeforeSaving runs the base
 * step first, then writes Options and Tags into OptionsBlob and TagsBlob. Initialize runs the base
 * step, then reads both blobs back. If either blob reads as null, it falls back to fresh options
 * or an empty tag dictionary. OnDeserialized applies the same options fallback after ordinary
 * deserialization, so Options is not left null either way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Export;
using BatMobile.Export.Jobs;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using Newtonsoft.Json;

namespace BatMobile.Site.Reserve.Export.Jobs
{
    /// <summary>
    /// Saved OBVOBEX minutes export job. Options and tags are stored as serialized blobs and rebuilt on
    /// load, so the job can be retried.
    /// </summary>
    [Serializable, DatabaseTable(DatabaseTableType.Standard)]
    public class ObvobexPVExportPipeline : ExportPipeline
    {
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Options = Options ?? new ObvobexPVExportsOptionsDto();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            var serializerSettings = serializer.BuildDefaultSerializerSettings();

            // With TypeNameHandling.Auto, Json.NET writes a $type entry only where the runtime
            // type differs from the declared one. This lets a derived options object be recorded
            // as its own type.
            serializerSettings.TypeNameHandling = TypeNameHandling.Auto;

            OptionsBlob = await serializer.SerializeAsync(Options, serializerSettings).NoSync();

            TagsBlob = await serializer.SerializeAsync(Tags, serializerSettings).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            var options = await serializer.DeserializeFromInternalObjectAsync<ObvobexPVExportsOptionsDto>(OptionsBlob).NoSync();
            Options = options ?? new ObvobexPVExportsOptionsDto();

            var tags = await serializer.DeserializeFromInternalObjectAsync<Dictionary<ExportPipelineTag, string>>(TagsBlob).NoSync();
            Tags = tags ?? new Dictionary<ExportPipelineTag, string>();
        }
        public ObvobexPVExportPipeline()
        {
            // For the deserializer.
        }
    }
}
