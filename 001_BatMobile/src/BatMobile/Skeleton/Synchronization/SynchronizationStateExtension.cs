/*
 * Sorts synchronization states into two groups: those that allow a synchronization run, and those
 * that make the site available.
 */
namespace BatMobile.Skeleton.Synchronization
{
    public static class SynchronizationStateExtension
    {
        public static bool IsSynchronizationEnabled(this SynchronizationState preSynchroState)
        {
            return preSynchroState == SynchronizationState.Synchronized 
                || preSynchroState == SynchronizationState.NotSynchronized 
                || preSynchroState == SynchronizationState.ToBeArchived 
                || preSynchroState == SynchronizationState.ToBeTrashed;
        }
        
        /// <summary>
        /// Same list as IsSynchronizationEnabled minus NotSynchronized, which allows a run but not
        /// availability. Any state not listed returns false from both methods.
        /// </summary>
        public static bool IsSiteAvailable(this SynchronizationState preSynchroState)
        {
            return preSynchroState == SynchronizationState.Synchronized 
                || preSynchroState == SynchronizationState.ToBeArchived 
                || preSynchroState == SynchronizationState.ToBeTrashed;
        }

    }
}
