/*
 * Holds the most recently saved reserve in one static field shared across the process, which
 * CreateReserveAsync in the OPR access service passes to each new ReserveOprModel.
 */
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.OPR
{
    public static class OprFastCreationHelper
    {
        #region Private Fields

        private static ReserveModelBase _lastCreatedReserve;

        #endregion //Private Fields

        #region Public Methods

        public static ReserveModelBase GetLastReserve() => _lastCreatedReserve;

        public static void SaveReserveForFastCreation(ReserveModelBase reserve)
        {
            _lastCreatedReserve = reserve;
        }
        #endregion //Public Methods
    }
}
