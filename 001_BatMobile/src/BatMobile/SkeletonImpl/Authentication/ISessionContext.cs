using System.Threading.Tasks;
using BatMobile.SkeletonImpl.Synchronization;

namespace BatMobile.SkeletonImpl.Authentication
{
    /// <summary>
    /// Page that hosts a <see cref="SessionManager"/>: it says whether the user may log out or switch space,
    /// shows the loading state and reloads once the session changed.
    /// </summary>
    public interface ISessionContext
    {
        SynchronizationManager GetSynchronizationContextManager();

        void SetLoadingState(bool loadingState);

        Task GlobalReloadAsync();

        bool CanLogout();

        bool CanSwitchSpace();

        void UpdateMigrationState(bool migrationFinished);
    }
}
