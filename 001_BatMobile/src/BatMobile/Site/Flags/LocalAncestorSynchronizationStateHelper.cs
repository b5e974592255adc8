/*
 * Reads and writes `LocalAncestorSynchronizationState` rows through `LazySerialization`, using the
 * same prefixed key the row computes as its `Id`. `UpdateStateAsync` loads or creates a row,
 * changes only the flags it is given values for, and saves it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Database;
using BatMobile.Utils;

namespace BatMobile.Site.Flags
{
    public static class LocalAncestorSynchronizationStateHelper
    {
        public static async Task<LocalAncestorSynchronizationState> GetStateAsync(string ancestorId)
        {
            var ancestorState = await LazySerialization.GetAsync<LocalAncestorSynchronizationState>($"{LocalAncestorSynchronizationState.Prefix}{ancestorId}").NoSync();
            return ancestorState;
        }

        public static async Task<IEnumerable<LocalAncestorSynchronizationState>> GetAllStatesAsync()
        {
            // Collects every stored id for this type, then loads all the rows in one bulk call.
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(LocalAncestorSynchronizationState));
            var ancestorStates = await LazySerialization.GetBulkAsync<LocalAncestorSynchronizationState>(ids);

            return ancestorStates;
        }

        public static async Task UpdateStateAsync(string ancestorId, bool? toBePulled = null, bool? toBePushed = null)
        {
            // The lookup key must match the row's computed `Id`, or rows saved earlier would not
            // be found and a new one would be created instead.
            LocalAncestorSynchronizationState ancestorState = await LazySerialization.GetOrCreateAsync<LocalAncestorSynchronizationState>(ancestorId, $"{LocalAncestorSynchronizationState.Prefix}{ancestorId}").NoSync();

            // Null leaves the flag unchanged. True ORs the bit in and false masks it out, keeping
            // other bits, e.g. `ToBePushed` plus true gives `ToBePulled | ToBePushed`.
            if (toBePulled.HasValue)
            {
                if (toBePulled.Value)
                    ancestorState.AncestorState |= AncestorSynchronizationState.ToBePulled;
                else
                    ancestorState.AncestorState &= ~AncestorSynchronizationState.ToBePulled;
            }

            if (toBePushed.HasValue)
            {
                if (toBePushed.Value)
                    ancestorState.AncestorState |= AncestorSynchronizationState.ToBePushed;
                else
                    ancestorState.AncestorState &= ~AncestorSynchronizationState.ToBePushed;
            }

            // The row is saved even when both arguments are null, which creates it if it did not
            // exist.
            await ancestorState.Save();
        }
    }
}
