using System.Threading.Tasks;

namespace BatMobile.Site.Flags
{
	/// <summary>
	/// Identifies objects having an associated flag.
	/// </summary>
	public interface IFetchable
    {
		/// <summary>
		/// Update the site status.
		/// </summary>
		/// <param name="siteId">The site id.</param>
		Task UpdateSiteStatusAsync(string siteId);
	}
}
