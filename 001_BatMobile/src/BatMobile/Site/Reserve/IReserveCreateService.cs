/*
 * Creation contract for reserves. It extends IReserveAccessService, so implementers must also
 * supply every read query. It exposes a ReserveModule and a per-site counter that can be read,
 * incremented or decremented. Each counter call returns an int, and its optional id defaults to
 * null.
 */
using BatMobile;
using BatMobile.Site;
using System;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.Decoupage.Model;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve
{
    public interface IReserveCreateService : IReserveAccessService
    {
        ReserveModule ReserveModule
        {
            get;
        }

        Task<ReserveModelBase> CreateReserveAsync(SiteModel chantier, string idContainer);
        /// <summary>
        /// Returns the new reserve with a nullable Point and a PlanModel, so callers must handle a
        /// missing position.
        /// </summary>
        Task<Tuple<ReserveModelBase, Point?,PlanModel>> CreateReserveSuivanteAsync(SiteModel chantier, ReserveModelBase initReserve, PlanModel plan);

        Task<int> GetCurrentNumberAsync(SiteModel chantier, string id = null);
        Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null);
        Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null);
    }
}
