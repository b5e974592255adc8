using BatMobile.Site;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Model
{
    /// <summary>
    /// Extension methods for objects that can report the id of the ancestor record they belong to.
    /// </summary>
    public static class AncestorChildExtensions
    {
        /// <summary>
        /// Get the site to which the current ancestor belongs
        /// </summary>
        /// <param name="ancestorChild">The current object</param>
        public static async Task<SiteModel> GetSiteAsync(this IAncestorChild ancestorChild)
        {
            // The ancestor id is looked up as a SiteModel, so the ancestor is expected to be a
            // site; the second argument is passed as null.
            return await LazySerialization.GetAsync<SiteModel>(ancestorChild.GetAncestorId(), null);
        }
    }
}
