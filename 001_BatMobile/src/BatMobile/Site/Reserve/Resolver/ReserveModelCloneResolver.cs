using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
    /// <summary>
    /// Returns a new empty model of the same concrete kind as the one visited; this resolver copies
    /// none of the input's values.
    /// </summary>
    public class ReserveModelCloneResolver : IReserveResolver<ReserveModelBase>
    {
        public ReserveModelBase Resolve(ReserveGdcModel r)
        {
            return new ReserveGdcModel();
        }

        public ReserveModelBase Resolve(ReserveOprModel r)
        {
            return new ReserveOprModel();
        }
    }
}
