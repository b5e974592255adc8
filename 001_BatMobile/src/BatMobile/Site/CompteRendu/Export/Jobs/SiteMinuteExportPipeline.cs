/*
 * Persists a live site-minute export pipeline as a database row, with Options and Tags stored as
 * string blobs. BeforeSaving fills the blobs after the base call, and Initialize reads them back
 * after base initialization. A blob that deserializes to null becomes fresh
 * SiteMinuteExportsOptionsDto or an empty tag map. OnDeserialized supplies default options when a
 * serializer rebuilds the object without them.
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
    public class SiteMinuteExportPipeline : ExportPipeline
    {
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Options = Options ?? new SiteMinuteExportsOptionsDto();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            JsonSerializerSettings serializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto embeds a type name only where a runtime type differs from the declared one, so
            // the concrete options class is recorded.
            serializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            OptionsBlob = await serializer.SerializeAsync(Options, serializerSettings).NoSync();
            TagsBlob = await serializer.SerializeAsync(Tags, serializerSettings).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            var options = await serializer.DeserializeFromInternalObjectAsync<SiteMinuteExportsOptionsDto>(OptionsBlob).NoSync();
            Options = options ?? new SiteMinuteExportsOptionsDto();
            var tags = await serializer.DeserializeFromInternalObjectAsync<Dictionary<ExportPipelineTag, string>>(TagsBlob).NoSync();
            Tags = tags ?? new Dictionary<ExportPipelineTag, string>();
        }
    }
}
