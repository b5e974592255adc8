/*
 * Describes one pie slice: its count, state number, exploded flag and fill colour.
 */
using OxyPlot;

namespace BatMobile.Dashboard
{
    public class PieItem<K>
    {
        public int Value { get; set; }
        public int State { get; set; }
        public bool IsExploded { get; set; }
        public OxyColor Fill { get; set; }
    }
}
