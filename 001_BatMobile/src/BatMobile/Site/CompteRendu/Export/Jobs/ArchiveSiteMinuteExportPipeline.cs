/*
 * Export pipeline kept as a database row whose Options and Tags travel as serialized string blobs.
 * BeforeSaving writes the blobs after the base class has done its own saving work, and Initialize
 * reads them back after base initialization, replacing a null result with fresh archive options or
 * an empty tag map. OnDeserialized gives the same non-null guarantee for Options when a serializer
 * rebuilds the object directly.
 */
namespace BatMobile.Site.CompteRendu.Export.Jobs
{
    using BatMobile.Database;
    using BatMobile.Export;
    using BatMobile.Export.Jobs;
    using BatMobile.SDK.Serialization;
    using BatMobile.Services;
    using BatMobile.Site.CompteRendu.Export.Options;
    using BatMobile.Synchronization.Services.Export;
    using BatMobile.Utils;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ArchiveSiteMinuteExportPipeline : ExportPipeline
    {
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Options = Options ?? new ArchiveSiteMinuteExportsOptionsDto();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            JsonSerializerSettings serializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto writes a type name only where a value's runtime type differs from its declared
            // type, so the concrete options class can be recorded in the blob.
            serializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            OptionsBlob = await serializer.SerializeAsync(Options, serializerSettings).NoSync();
            TagsBlob = await serializer.SerializeAsync(Tags, serializerSettings).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            var options = await serializer.DeserializeFromInternalObjectAsync<ArchiveSiteMinuteExportsOptionsDto>(OptionsBlob).NoSync();
            Options = options ?? new ArchiveSiteMinuteExportsOptionsDto();
            var tags = await serializer.DeserializeFromInternalObjectAsync<Dictionary<ExportPipelineTag, string>>(TagsBlob).NoSync();
            Tags = tags ?? new Dictionary<ExportPipelineTag, string>();
        }
    }
}
