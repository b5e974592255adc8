/*
 * Per-group count row, adding display label, grouping id and sort order.
 */
namespace BatMobile.Database.Accessors
{
    public class DefectsCountsItem : DefectsRepartitionItem
    {
        public string Label { get; set; }
        public string Id { get; set; }
        public int ItemOrder { get; set; }
    }
}
