/*
 * Read-side contract for reserves, extending IAccessService. Every query takes a SiteModel and
 * returns its reserves in one of four ways: all of them, by one part, by several parts, or across
 * the whole site. It also lists ItemsToNumber for numbering. Each query accepts an optional
 * cancellation token that defaults to none.
 */
using BatMobile;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve
{
    public interface IReserveAccessService : IAccessService
    {
        Task<IEnumerable<ReserveModelBase>> GetAllReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token = default);
        /// <summary>
        /// Asynchronous yes/no test on a single reserve; unlike the queries, it takes no
        /// cancellation token.
        /// </summary>
        Task<bool> ReservePredicate(ReserveModelBase reserve);
        Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, IEnumerable<PartBaseModel> models, CancellationToken token = default);
        Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token = default);
        Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, CancellationToken token = default);
        Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default);
    }
}
