/*
 * Holds one bar-chart category with a label, an id, counts per status and a total. The constructor
 * sets only the label and id, so every count starts at zero.
 */
namespace BatMobile.Dashboard
{
    public class CategorizedItem
    {
        public string Label { get; set; }
        public string Id { get; set; }
        public double RaisedCount { get; set; }
        public double CorrectedCount { get; set; }
        public double ValidatedCount { get; set; }
        public double AbortedCount { get; set; }
        public double PendingCount { get; set; }
        public double TotalCount { get; set; }

        public CategorizedItem(string label, string id)
        {
            this.Label = label;
            this.Id = id;
        }
    }
}
