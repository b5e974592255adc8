using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
    /// <summary>
    /// Maps each reserve kind to its list item for the dashboard list. Gdc reserves get a
    /// ReserveGdcItemViewModel with null as the last argument, while OPR reserves get a plain
    /// ReserveItemViewModel. Both take the service's ModuleContext.
    /// </summary>
    public class ReserveItemViewModelResolver : IReserveResolver<ReserveItemViewModel>
    {
        private IReserveAccessService _reserveAccessService;

        public ReserveItemViewModelResolver(IReserveAccessService accessService)
        {
            _reserveAccessService = accessService;
        }

        public ReserveItemViewModel Resolve(ReserveGdcModel r)
        {
            return new ReserveGdcItemViewModel(r, _reserveAccessService.ModuleContext, null);
        }

        public ReserveItemViewModel Resolve(ReserveOprModel r)
        {
            return new ReserveItemViewModel(r, _reserveAccessService.ModuleContext);
        }
    }
}
