using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    /// <summary>
    /// Column width as a value plus unit; how Value is read depends on GridUnitType.
    /// </summary>
    [System.Serializable]
    public class ReportGridLength
    {
        public ReportGridUnitType GridUnitType { get; set; }

        public double Value { get; set; }

        [Newtonsoft.Json.JsonConstructor]
        public ReportGridLength(double value, ReportGridUnitType gridUnitType)
        {
            GridUnitType = gridUnitType;
            Value = value;
        }

        /// <summary>
        /// A share of the table's width: columns of value 1 share it evenly.
        /// </summary>
        public ReportGridLength(double value) : this(value, ReportGridUnitType.Star)
        {
        }
    }
}
