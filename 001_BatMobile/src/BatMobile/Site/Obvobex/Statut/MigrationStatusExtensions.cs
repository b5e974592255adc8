/*
 * Turns a migration direction into user-facing confirmation text and runs the matching reserve
 * migration for a plan. The three confirmation getters each fill a wording template with the
 * direction label from GetMigrationString, and ApplyMigrationAsync dispatches on the same two
 * directions.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

using BatMobile.Database;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.Statut
{
    public static class MigrationStatusExtensions
    {
        /// <summary>
        /// Maps each of the two migration directions to its wording label. Any other status yields
        /// an empty string, so the confirmation templates below are then formatted with nothing
        /// inserted.
        /// </summary>
        private static string GetMigrationString(this MigrationStatus status)
        {
            switch (status)
            {
                case MigrationStatus.OprToObvobex:
                    return Wording.Business.fromOprToObvobex;
                case MigrationStatus.ObvobexToOpr:
                    return Wording.Business.fromObvobexToOpr;
            }

            return string.Empty;
        }

        /// <summary>
        /// The only format argument is the direction label, so the template's placeholder receives
        /// that label and nothing else.
        /// </summary>
        public static string GetValidationConfirmationString(this MigrationStatus status)
            => string.Format(Wording.Business.obvobexMigrationValidationConfirm, status.GetMigrationString());

        public static string GetCancellationConfirmationString(this MigrationStatus status)
            => string.Format(Wording.Business.obvobexMigrationCancel, status.GetMigrationString());

        public static string GetTemporaryConfirmationString(this MigrationStatus status)
            => string.Format(Wording.Business.obvobexMigrationTemporaryConfirm, status.GetMigrationString());

        /// <summary>
        /// Statuses other than the two migration directions do nothing. The ObvobexToOpr branch calls
        /// an Async-named method, and the OprToObvobex branch calls one without that suffix. Both are
        /// awaited.
        /// </summary>
        public static async Task ApplyMigrationAsync(this MigrationStatus status, PlanModel plan)
        {
            switch (status)
            {
                case MigrationStatus.OprToObvobex:
                    await ReservesMigrationProcess.MigrateReservesFromOprToObvobex(plan);
                    break;
                case MigrationStatus.ObvobexToOpr:
                    await ReservesMigrationProcess.MigrateReservesFromObvobexToOprAsync(plan);
                    break;
            }
        }
    }
}
