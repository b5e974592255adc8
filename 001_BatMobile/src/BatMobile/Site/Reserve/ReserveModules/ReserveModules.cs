/*
 * Supplies default reserve modules for OPR, OBVOBEX and GDC. Prefix holds the class name,
 * "ReserveModules".
 */
using BatMobile.Modules;

namespace BatMobile.Site.Reserve.ReserveModules
{
    public static class ReserveModules
    {
        /// <summary>
        /// Every read creates a new instance, so two reads are never the same reference; compare
        /// them by Id.
        /// </summary>
        public static DefaultReserveModule OprModule => new DefaultReserveModule(ApplicationModule.OPR);

        public static DefaultReserveModule ObvobexModule => new DefaultReserveModule(ApplicationModule.OBVOBEX);

        public static DefaultReserveModule GdcModule => new DefaultReserveModule(ApplicationModule.GDC);

        public static readonly string Prefix = nameof(ReserveModules);
    }
}
