/*
 * Starts an export of one site minute. Its options are posted to the route made of "siteminutes",
 * the site id and the minute id, and the resulting ExportPipelineDto is returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using BatMobile.Export.Jobs;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Export
{
    public class SiteMinuteExportService : SpacedService, IExportService<SiteMinuteExportsOptionsDto>
    {
        protected override string RelativeUrl =>
            UrlBuilder.Combine("/exportservices/", "siteminutes", _siteId, _siteMinuteId);

        private readonly string _siteId;
        private readonly string _siteMinuteId;

        public SiteMinuteExportService(string siteId, string siteMinuteId) : base(null)
        {
            _siteId = siteId;
            _siteMinuteId = siteMinuteId;
        }

		public async Task<ExportPipelineDto> ExportAsync(SiteMinuteExportsOptionsDto options)
		{
			// A serializer is built for each call instead of the shared one. It writes enums as
			// names and adds type names only where a runtime type differs from its declared type,
			// with the shared binder mapping types to those names.
			JObject serializedOptions =  JObject.FromObject(options, JsonSerializer.Create(new JsonSerializerSettings()
			{
				Converters = new List<JsonConverter>() { new StringEnumConverter() },
				TypeNameHandling = TypeNameHandling.Auto,
				SerializationBinder = SerializerProvider.GetSerializer().Binder
			}));
			// The root object gets a fixed "$type" as its first property, which Auto handling does
			// not write for the root. The string does not follow renames of the class.
			serializedOptions.AddFirst(new JProperty("$type", "SiteMinuteExportsOptionsDto"));
			return await PostAsync<ExportPipelineDto>(serializedOptions);
		}
	}
}
