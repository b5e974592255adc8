using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Site.Assignation;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    /// <summary>
    /// Accessor of assignations local database.
    /// </summary>
    public static class AssignationsAccessor
    {
        /// <summary>
        /// Gets subcontractor assignations by broad scope identifier.
        /// </summary>
        /// <returns>The list of subcontractors assignations.</returns>
        /// <param name="chantierId">Broad scope identifier.</param>
        public static async Task<IEnumerable<PrestataireModel>> GetPrestatairesByChantierAsync(string chantierId)
        {
            // Doubling single quotes keeps the id inside the SQL string literal, so O'Neil becomes
            // O''Neil. A null id stays null and is interpolated as nothing.
            string safeChantierId = chantierId?.Replace("'", "''");
            // Only the Ids are read here. The full models are then loaded from those Ids in one
            // bulk call.
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(PrestataireModel)} WHERE {nameof(PrestataireModel.IdRoot)} = '{safeChantierId}'").NoSync();
            return await LazySerialization.GetBulkAsync<PrestataireModel>(ids).NoSync();
        }

        /// <summary>
        /// Gets operator assignations by broad scope identifier.
        /// </summary>
        /// <returns>The operator assignations.</returns>
        /// <param name="chantierId">Broad scope identifier.</param>
        public static async Task<IEnumerable<IntervenantModel>> GetIntervenantsByChantierAsync(string chantierId)
        {
            // Quotes are doubled here the same way as for subcontractors.
            string safeChantierId = chantierId?.Replace("'", "''");
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(IntervenantModel)} WHERE {nameof(PrestataireModel.IdRoot)} = '{safeChantierId}'").NoSync();
            return await LazySerialization.GetBulkAsync<IntervenantModel>(ids).NoSync();
        }
    }
}
