using BatMobile.Structure.Models;

namespace BatMobile.Structure.View
{
    /// <summary>
    /// A view model shown for a site group; SitesTreeHelper expands its group into a branch.
    /// </summary>
    public interface ISiteGroupViewModel
    {
        SiteGroup SiteGroup { get; }
    }
}
