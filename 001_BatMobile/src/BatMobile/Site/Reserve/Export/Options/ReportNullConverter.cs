using BatMobile.Export.Options;
using Newtonsoft.Json;
using System;

namespace BatMobile.Site.Reserve.Export.Options
{
	public class ReportNullConverter : JsonConverter<Report>
	{

		/// <summary>
		/// A null or unparsable value falls back to RapportReserves instead of failing deserialization.
		/// </summary>
		public override Report ReadJson(JsonReader reader, Type objectType, Report existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return reader.Value != null && Enum.TryParse(reader.Value.ToString(), out Report report) ? report : Report.RapportReserves;
		}

		/// <summary>
		/// This converter is meant for reading only.
		/// </summary>
		public override void WriteJson(JsonWriter writer, Report value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
