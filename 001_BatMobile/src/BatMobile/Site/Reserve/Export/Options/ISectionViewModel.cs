namespace BatMobile.Site.Reserve.Export.Options
{
    /// <summary>
    /// An entry of the report sections list: one section or a group of sub-sections shown as one item.
    /// </summary>
    public interface ISectionViewModel
    {
    }
}
