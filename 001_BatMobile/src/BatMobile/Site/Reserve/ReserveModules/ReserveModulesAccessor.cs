/*
 * Resolves reserve modules by id. The three built-in default modules are answered from the static
 * ReserveModules instances, and every other id is loaded through LazySerialization. The single,
 * async and bulk lookups all check the built-in list first, so a stored entry never replaces a
 * built-in id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Site.Reserve.ReserveModules
{
    public static class ReserveModulesAccessor
    {
        /// <summary>
        /// Matches with ordinal string.Equals and returns null when the id is not built in, which
        /// callers take as the signal to load it from storage.
        /// </summary>
        static ReserveModule GetCorrespondingDefaultReserveModule(string reserveModuleId)
        {
            foreach (var module in new List<DefaultReserveModule>
            {
                ReserveModules.OprModule,
                ReserveModules.ObvobexModule,
                ReserveModules.GdcModule
            })
            {
                if (string.Equals(module.Id, reserveModuleId))
                {
                    return module;
                }
            }
            return null;
        }

		public static async Task<ReserveModule> GetReserveModuleAsync(string reserveModuleId)
		{
			var defaultModule = GetCorrespondingDefaultReserveModule(reserveModuleId);
			if (defaultModule != null)
			{
				return defaultModule;
			}

			return await LazySerialization.GetAsync<ReserveModule>(reserveModuleId).NoSync();
		}

        public static ReserveModule GetReserveModule(string reserveModuleId)
        {
            var defaultModule = GetCorrespondingDefaultReserveModule(reserveModuleId);
            if (defaultModule != null)
            {
                return defaultModule;
            }

            return LazySerialization.Get<ReserveModule>(reserveModuleId);
        }

        /// <summary>
        /// The result lists built-in modules first and stored ones after, not in input order; for
        /// ids [custom1, OPR id, custom2] it yields OprModule followed by what the bulk load
        /// returns for custom1 and custom2.
        /// </summary>
        public static async Task<IEnumerable<ReserveModule>> GetBulkReserveModulesAsync(IEnumerable<string> reserveModulesIds)
        {
            var reserveModules = new List<ReserveModule>();
            var customReserveModuleIds = new List<string>(reserveModulesIds);

            foreach (var reserveModuleId in reserveModulesIds)
            {
                var defaultReserveModule = GetCorrespondingDefaultReserveModule(reserveModuleId);
                if (defaultReserveModule != null)
                {
                    reserveModules.Add(defaultReserveModule);
                    // Remove drops one occurrence per match, so a built-in id listed twice is
                    // added twice and removed twice, leaving only custom ids for the bulk load.
                    customReserveModuleIds.Remove(reserveModuleId);
                }
            }

            return reserveModules.Concat(await LazySerialization.GetBulkAsync<ReserveModule>(customReserveModuleIds)).ToList();
        }
    }
}
