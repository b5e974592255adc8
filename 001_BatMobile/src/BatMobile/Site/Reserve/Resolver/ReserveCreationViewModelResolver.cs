/*
 * Overrides the edition resolver so that both reserve kinds get their edition view model built
 * with true as the third argument instead of false. The access service comes from the base class's
 * protected field.
 */
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
    public class ReserveCreationViewModelResolver : ReserveEditionViewModelResolver
    {
        public ReserveCreationViewModelResolver(IReserveAccessService accessService) : base(accessService)
        {
        }

        public override ReserveEditionViewModelBase Resolve(ReserveGdcModel r)
        {
            return new ReserveGdcEditionViewModel(r, _reserveAccessService, true);
        }

        public override ReserveEditionViewModelBase Resolve(ReserveOprModel r)
        {
            return new ReserveOprEditionViewModel(r, _reserveAccessService, true);
        }
    }
}
