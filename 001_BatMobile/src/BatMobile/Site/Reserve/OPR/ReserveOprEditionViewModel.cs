/*
 * Edition view model for OPR reserves that adds typed access to the model through ModelBTP, which
 * is null for non-OPR models, so reading IsOBVOBEX then throws.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;

namespace BatMobile.Site.Reserve.OPR
{
    public class ReserveOprEditionViewModel : ReserveEditionViewModel
    {
        #region Public Properties

        public ReserveOprModel ModelBTP => Model as ReserveOprModel;

        public bool IsOBVOBEX => ModelBTP.IsObvobex;
        #endregion

        #region Constructor
        public ReserveOprEditionViewModel(ReserveModelBase model, IReserveAccessService accessService, bool isNew = false) : base(model, accessService, isNew)
        {
        }

        #endregion //Constructor
    }
}
