/*
 * Holds the most recently saved reserve in a single static field shared by every caller, so a
 * later step can read it back.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Reserve.GDC
{
    public static class GdcFastCreationHelper
    {
        private static ReserveModelBase _lastCreatedReserve;
        public static ReserveModelBase GetLastReserve() => _lastCreatedReserve;

        public static void SaveReserveForFastCreation(ReserveModelBase reserve)
        {
            _lastCreatedReserve = reserve;
        }
    }
}
