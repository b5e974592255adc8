/*
 * Maps each MeasureUnit to its wording label and symbol and converts values between metres and
 * each unit using fixed ratios with rounding. It also classifies units and picks the related
 * squared, scale or scale-indicator unit. Values outside the handled cases fall back to an empty
 * string, the unit itself, 0 or NaN, depending on the method.
 */
using BatMobile.Wording;
using System;

namespace BatMobile.Site.Plan.Mesure
{
    using Skeleton = BatMobile.Wording.Skeleton;
	public static class MeasureUnitExtension
	{
		/// <summary>
		/// Each ratio is the number of target units in one metre, or one square metre for the area
		/// ratio.
		/// </summary>
		private const double METER_TO_FOOT_RATIO = 3.2808;
		private const double METER_TO_CENTIMETER_RATIO = 100;
		private const double METER_TO_INCH_RATIO = 39.37;
		private const double SQUAREMETER_TO_SQUAREFOOT_RATIO = 10.764;

		#region MeasureUnitExtension

		public static string GetLabel(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
					return Skeleton.foot;
				case MeasureUnit.Meter:
					return Skeleton.meter;
				case MeasureUnit.Inch:
					return Skeleton.inch;
				case MeasureUnit.Centimeter:
					return Skeleton.centimeter;
				case MeasureUnit.SquareFoot:
					return Skeleton.squareFoot;
				case MeasureUnit.SquareMeter:
					return Skeleton.squareMeter;
			}

			return string.Empty;
		}

		public static string GetSymbol(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
					return Skeleton.footSymbol;
				case MeasureUnit.Meter:
					return Skeleton.meterSymbol;
				case MeasureUnit.Inch:
					return Skeleton.inchSymbol;
				case MeasureUnit.Centimeter:
					return Skeleton.centimeterSymbol;
				case MeasureUnit.SquareFoot:
					return Skeleton.squareFootSymbol;
				case MeasureUnit.SquareMeter:
					return Skeleton.squareMeterSymbol;
			}

			return string.Empty;
		}

		/// <summary>
		/// Only Centimeter and Inch count as small; every other value returns false.
		/// </summary>
		public static bool IsSmallUnit(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Centimeter:
				case MeasureUnit.Inch:
					return true;
			}

			return false;
		}
		/// <summary>
		/// Only Foot and Meter have a squared form; any other unit, including one that is already
		/// square, is returned unchanged.
		/// </summary>
		public static MeasureUnit GetSquaredUnit(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
					return MeasureUnit.SquareFoot;
				case MeasureUnit.Meter:
					return MeasureUnit.SquareMeter;
			}

			return unit;
		}

		/// <summary>
		/// Foot, SquareFoot, Meter and SquareMeter round to 2 decimals, while Inch and Centimeter
		/// round to 1. For example, 1.234 m gives 48.6 in (from 48.58258) and 123.4 cm. Meter and
		/// square-metre values are only rounded.
		/// </summary>
		public static double GetValueFromMeter(this MeasureUnit unit, double meterValue)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
					return Math.Round(meterValue * METER_TO_FOOT_RATIO, 2);
				case MeasureUnit.SquareFoot:
					return Math.Round(meterValue * SQUAREMETER_TO_SQUAREFOOT_RATIO, 2);
				case MeasureUnit.Inch:
					return Math.Round(meterValue * METER_TO_INCH_RATIO, 1);
				case MeasureUnit.Centimeter:
					return Math.Round(meterValue * METER_TO_CENTIMETER_RATIO, 1);
				case MeasureUnit.SquareMeter:
				case MeasureUnit.Meter:
					return Math.Round(meterValue, 2);
			}

			return 0;
		}

		/// <summary>
		/// Divides by the ratios without rounding, so 6 feet gives 6 / 3.2808 ≈ 1.8288 m; unlisted
		/// units return 0.
		/// </summary>
		public static double GetMetersValue(this MeasureUnit unit, double value)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
				case MeasureUnit.SquareFoot:
					return value / METER_TO_FOOT_RATIO;
				case MeasureUnit.Inch:
					return value / METER_TO_INCH_RATIO;
				case MeasureUnit.Centimeter:
					return value / METER_TO_CENTIMETER_RATIO;
				case MeasureUnit.SquareMeter:
				case MeasureUnit.Meter:
					return value;
			}

			return 0;
		}

		/// <summary>
		/// Maps small and square units to the linear unit of their system, so Inch becomes Foot and
		/// Centimeter becomes Meter; Foot and Meter map to themselves.
		/// </summary>
		public static MeasureUnit GetScaleUnit(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Inch:
				case MeasureUnit.SquareFoot:
					return MeasureUnit.Foot;
				case MeasureUnit.Centimeter:
				case MeasureUnit.SquareMeter:
					return MeasureUnit.Meter;
				default:
					return unit;
			}
		}

		/// <summary>
		/// Unlike GetScaleUnit, this keeps Inch and Centimeter as they are and only reduces the
		/// square units to their linear unit.
		/// </summary>
		public static MeasureUnit GetScaleIndicatorUnit(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.SquareFoot:
					return MeasureUnit.Foot;
				case MeasureUnit.SquareMeter:
					return MeasureUnit.Meter;
			}

			return unit;
		}

		/// <summary>
		/// Returns NaN for every unit except Foot and Meter, so callers must test with double.IsNaN
		/// rather than compare values.
		/// </summary>
		public static double GetDefaultScaleValue(this MeasureUnit unit)
		{
			switch (unit)
			{
				case MeasureUnit.Foot:
					return 6;
				case MeasureUnit.Meter:
					return 2;
			}
			return double.NaN;
		}

		#endregion
	}
}
