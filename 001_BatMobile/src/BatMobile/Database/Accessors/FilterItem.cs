namespace BatMobile.Database.Accessors
{
    public class FilterItem
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
