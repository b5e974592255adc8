using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
    /// <summary>
    /// Works as a visitor that maps each reserve model kind to its own edition view model, passing
    /// false as the third argument. The methods are virtual and the field is protected, so
    /// ReserveCreationViewModelResolver can change only that argument.
    /// </summary>
    public class ReserveEditionViewModelResolver : IReserveResolver<ReserveEditionViewModelBase>
    {
        protected IReserveAccessService _reserveAccessService;

        public ReserveEditionViewModelResolver(IReserveAccessService accessService)
        {
            _reserveAccessService = accessService;
        }

        public virtual ReserveEditionViewModelBase Resolve(ReserveGdcModel r)
        {
            return new ReserveGdcEditionViewModel(r, _reserveAccessService, false);
        }

        public virtual ReserveEditionViewModelBase Resolve(ReserveOprModel r)
        {
            return new ReserveOprEditionViewModel(r, _reserveAccessService, false);
        }
    }
}
