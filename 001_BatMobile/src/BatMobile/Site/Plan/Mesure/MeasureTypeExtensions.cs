/*
 * Maps a measurement element to its MeasureType, and maps each type to a display label and an icon
 * glyph string. Any element that is not a surface is treated as a polyline, and a type with no
 * matching case yields an empty string.
 */
using BatMobile.Site.Plan.Mesure;

namespace BatMobile.Site.Plan.Mesure
{
	public static class MeasureTypeExtensions
	{
		public static MeasureType GetFormTypeFromElement(this MeasureElementViewModelBase element)
		{
			switch (element)
			{
				case MeasureSurfaceElementViewModel elementSurface:
					return MeasureType.Surface;
				case MeasureMeterElementViewModel elementMeter:
					return MeasureType.Polyline;
				default:
					return MeasureType.Polyline;
			}
		}

		public static string TypeToString(this MeasureType type)
		{
			switch (type)
			{
				case MeasureType.Surface:
					return Wording.Business.surface;

				case MeasureType.Polyline:
					return Wording.Business.meter;
			}
			return string.Empty;
		}

		public static string TypeToIcon(this MeasureType type)
		{
			switch (type)
			{
				case MeasureType.Polyline: return "\uF545";
				case MeasureType.Surface: return "\uF5CB";
			}

			return string.Empty;
		}
	}
}
