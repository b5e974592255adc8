using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
    /// <summary>
    /// Resolves both reserve kinds to the same ReserveEditionSubcontractorViewModel and does not
    /// branch by kind. It holds a ReserveAccessServiceBase rather than the IReserveAccessService
    /// interface the other resolvers take, so callers must supply that concrete type.
    /// </summary>
    public class ReserveEditionSubcontractorViewModelResolver : IReserveResolver<ReserveEditionViewModelBase>
    {
        private ReserveAccessServiceBase _reserveAccessService;

        public ReserveEditionSubcontractorViewModelResolver(ReserveAccessServiceBase accessService)
        {
            _reserveAccessService = accessService;
        }

        public ReserveEditionViewModelBase Resolve(ReserveGdcModel r)
        {
            return new ReserveEditionSubcontractorViewModel(r, _reserveAccessService);
        }

        public ReserveEditionViewModelBase Resolve(ReserveOprModel r)
        {
            return new ReserveEditionSubcontractorViewModel(r, _reserveAccessService);
        }
    }
}
