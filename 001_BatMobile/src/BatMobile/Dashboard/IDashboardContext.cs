/*
 * Contract for asynchronously loading the site models that feed the dashboard.
 */
using BatMobile.Site;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Dashboard
{
    public interface IDashboardContext
    {
        Task<IEnumerable<SiteModel>> GetDashboardDataContextAsync();
    }
}
