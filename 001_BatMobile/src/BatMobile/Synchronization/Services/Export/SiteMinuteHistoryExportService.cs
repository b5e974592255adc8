/*
 * Starts an export of an archived site minute. Its options are posted to the route made of
 * "siteminutes", "archived", the site id and the minute id, and the ExportPipelineDto is returned.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton;
using BatMobile.Export.Jobs;
using BatMobile.SDK.Utils;
using BatMobile.Site.CompteRendu.Export;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Export
{
	public class SiteMinuteHistoryExportService : SpacedService, IExportService<ArchiveSiteMinuteExportsOptionsDto>
	{
		protected override string RelativeUrl =>
			UrlBuilder.Combine("/exportservices/", "siteminutes", "archived", _siteId, _siteMinuteId);

		private readonly string _siteId;
		private readonly string _siteMinuteId;

		public SiteMinuteHistoryExportService(string siteId, string siteMinuteId) : base(null)
		{
			_siteId = siteId;
			_siteMinuteId = siteMinuteId;
		}

		public async Task<ExportPipelineDto> ExportAsync(ArchiveSiteMinuteExportsOptionsDto options)
		{
			// The per-call serializer writes enums by name, adds type names only where runtime and
			// declared types differ, and resolves those names through the shared binder.
			JObject serializedOptions =  JObject.FromObject(options, JsonSerializer.Create(new JsonSerializerSettings()
			{
				Converters = new List<JsonConverter>() { new StringEnumConverter() },
				TypeNameHandling = TypeNameHandling.Auto,
				SerializationBinder = SerializerProvider.GetSerializer().Binder
			}));
			// The fixed "$type" placed first names the archive options type for the root object.
			// It has to be kept in step with the class name by hand.
			serializedOptions.AddFirst(new JProperty("$type", "ArchiveSiteMinuteExportsOptionsDto"));
			return await PostAsync<ExportPipelineDto>(serializedOptions);
		}
	}
}
