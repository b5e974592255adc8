/*
 * Row shape for per-state defect counts read from queries.
 */
namespace BatMobile.Database.Accessors
{
    public class DefectsRepartitionItem
    {
        public int State { get; set; }
        public int Count { get; set; }
    }
}
